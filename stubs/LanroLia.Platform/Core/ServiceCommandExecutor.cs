// Stand-in for the vendor platform: runs service commands as platform tasks.
using LanroLia.Common.Command;
using LanroLia.Common.DTO;

namespace LanroLia.Core.Command.Executors
{
    /// <summary>Runs functions as tasks of the current platform.</summary>
    public static class ServiceCommandExecutor
    {
        /// <summary>Registers a task, runs the function in the background and returns the task id at once.</summary>
        public static CommandResponse ExecuteFunction(Func<ICommandExecutionContext, CommandResponse> function, string name)
        {
            var platform = CorePlatform.Current ?? throw new InvalidOperationException("The platform is not started.");
            var task = platform.GetTaskManager().Run(name, function);
            return new CommandResponse { OperationResult = DtoOperationResult.Complete(task.Id), TaskId = task.Id };
        }
    }
}
