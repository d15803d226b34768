// Stand-in for the vendor platform: background tasks and their manager.
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.DTO;

namespace LanroLia.Common.Task
{
    /// <summary>State of a platform task.</summary>
    public enum DtoTaskState
    {
        Running,
        Completed
    }

    /// <summary>Snapshot of a platform task.</summary>
    public class DtoTask : DtoBase
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DtoTaskState State { get; set; }
        public int PercentComplete { get; set; }
        public string Message { get; set; }

        /// <summary>The command's result once the task has completed.</summary>
        public DtoOperationResult Result { get; set; }
    }

    /// <summary>A background task.</summary>
    public interface ITask
    {
        string Id { get; }
        DtoTask GetDto();
    }

    /// <summary>Keeps the platform's tasks.</summary>
    public interface ITaskManager
    {
        IEnumerable<ITask> GetTasks();

        /// <summary>The task with that id, or null.</summary>
        ITask GetTask(string id);

        /// <summary>Registers a task and runs the function in the background.</summary>
        ITask Run(string name, Func<ICommandExecutionContext, CommandResponse> function);
    }

    /// <summary>Runs functions as background tasks and keeps their state.</summary>
    public class TaskManager : ITaskManager
    {
        private readonly List<PlatformTask> _tasks = new();

        public IEnumerable<ITask> GetTasks()
        {
            lock (_tasks)
            {
                return _tasks.ToList();
            }
        }

        public ITask GetTask(string id)
        {
            lock (_tasks)
            {
                return _tasks.FirstOrDefault(t => t.Id == id);
            }
        }

        public ITask Run(string name, Func<ICommandExecutionContext, CommandResponse> function)
        {
            var task = new PlatformTask(name);
            lock (_tasks)
            {
                _tasks.Add(task);
            }

            System.Threading.Tasks.Task.Run(() => task.Execute(function));
            return task;
        }

        private sealed class PlatformTask : ITask, ICommandExecutionContext, IProgress<CommandProgress>
        {
            private readonly DtoTask _dto;

            public PlatformTask(string name)
            {
                _dto = new DtoTask { Id = Guid.NewGuid().ToString(), Name = name, State = DtoTaskState.Running };
            }

            public string Id => _dto.Id;

            public IProgress<CommandProgress> TaskProgress => this;

            public DtoTask GetDto()
            {
                lock (_dto)
                {
                    return (DtoTask)_dto.Clone();
                }
            }

            public void Report(CommandProgress value)
            {
                lock (_dto)
                {
                    _dto.PercentComplete = (int)value.Percent;
                    _dto.Message = value.Message ?? _dto.Message;
                }
            }

            public void Execute(Func<ICommandExecutionContext, CommandResponse> function)
            {
                DtoOperationResult result;
                try
                {
                    result = function(this)?.OperationResult ?? DtoOperationResult.Failed("The command returned no result.");
                }
                catch (Exception exc)
                {
                    result = DtoOperationResult.Failed(exc.Message);
                }

                lock (_dto)
                {
                    _dto.Result = result;
                    _dto.PercentComplete = 100;
                    _dto.State = DtoTaskState.Completed;
                }
            }
        }
    }
}
