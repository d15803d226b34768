/*
 * Provides tasks for the update manager from the platform's task manager, and on construction
 * starts one simulated long-running task so there is progress to observe. The simulated task runs
 * through the command executor and reports progress from 1 up to 100 with random pauses and steps.
 * Single-task lookups go through the update manager component, while the task list is read from
 * the task manager and mapped to REST models with the component's mapper.
 */
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Common.Task;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Utils;
using System;
using System.Linq;
using System.Threading;
using CommandProgress = LanroLia.Common.Command.CommandProgress;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Stub
{
    [Obsolete("Deprecated. May be removed in the future revisions.", false)]
    internal sealed class TaskServiceStub : StubDataService, ITaskService
    {
        private readonly UpdateManagerManagementComponent _updateManagerAdapter;
        private readonly ITaskManager _taskManager;
        private readonly Random _rnd = new Random();

        public TaskServiceStub(IPlatform platform,
                          UpdateManagerManagementComponent adapterInstance)
            : base(platform, null)
        {
            _updateManagerAdapter = adapterInstance;
            _taskManager = platform.GetTaskManager();
            CreateFakeTasks();
        }

        private void CreateFakeTasks()
        {
            CreateAndRunFakeTask("Evacuate data from \"VDA3.domain.local\"");
        }

        private void CreateAndRunFakeTask(string taskName, int minProgressStep = 3, int maxProgressStep = 7, int minWaitMilliseconds = 500, int maxWaitMilliseconds = 1500,
                                          TaskResultStatusEnum taskResult = TaskResultStatusEnum.Success, string errorMessage = null)
        {
            CommandExecutor.ExecuteCommandWithContextAsync(context =>
            {
                // Random.Next excludes its upper bound, so with the defaults each pause lasts 500
                // to 1499 ms and each step adds 3 to 6 percent.
                Thread.Sleep(_rnd.Next(minWaitMilliseconds, maxWaitMilliseconds));

                var progressValue = 1;

                context.TaskProgress.Report(new CommandProgress((uint)progressValue, taskName + ". Started..."));
                // An Error outcome is simulated by throwing right after the first report, so the
                // task fails at 1 percent.
                if (taskResult == TaskResultStatusEnum.Error)
                {
                    throw new InvalidOperationException(errorMessage ?? $"Failed to execute '{taskName}'.");
                }

                while (progressValue < 100)
                {
                    Thread.Sleep(_rnd.Next(minWaitMilliseconds, maxWaitMilliseconds));

                    // Math.Min keeps the value from passing 100 and ends the loop exactly there;
                    // for example, 97 plus a step of 5 reports 100, not 102.
                    progressValue = Math.Min(progressValue + _rnd.Next(minProgressStep, maxProgressStep), 100);

                    context.TaskProgress.Report(new CommandProgress((uint)progressValue));
                }

                // A closing report at 100 carries the success message, even though the loop has
                // already reported 100 without text.
                context.TaskProgress.Report(new CommandProgress(100, taskName + ". Finished successfully."));
            }, taskName);
        }

        public TaskModel GetTask(string taskId)
        {

            return _updateManagerAdapter.GetTask(taskId);
        }

        public TaskCollectionModel GetTasks()
        {
            // Each task is converted to its DTO before mapping. ToList below materializes the lazy
            // query, so the collection holds a fixed snapshot.
            var tasks = _taskManager.GetTasks().Select(i => i.GetDto());

            var mappedTasks = _updateManagerAdapter.ModelsMapper.MapItems<TaskModel>(tasks);
            
            return new TaskCollectionModel
            {
                Members = mappedTasks.ToList(),
            };
        }

        public TaskModel GetTaskV1(string taskId)
        {
            throw new NotImplementedException();
        }
    }
}
