/*
 * Serves task status to the REST layer in two ways. GetTasks maps the platform task manager's task
 * list into REST task models. GetTaskV1 builds a view for two fixed task ids from the update
 * manager plugin's state. UpdaterService's v1 methods start a check or update and return one of
 * those fixed ids, and clients then poll GetTaskV1 with it. GetTaskV1 turns the plugin's
 * UpdaterState, plus its progress while updating, into a task model. Any other id goes to the
 * management component's own task lookup.
 */
using System.Linq;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.Plugin.UpdateManager.DTO;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed
{
    internal sealed class TaskService : DistributedDataService<TaskModel>, ITaskService
    {
        /// <summary>
        /// Fixed ids returned by UpdaterService.CheckPackagesV1 and UpdatePackagesV1. GetTaskV1
        /// recognises them rather than looking them up.
        /// </summary>
        public const string CheckPackagesTaskId = "de658ae4-4366-4c44-a706-61a3c101d548";
        public const string UpdatePackagesTaskId = "ff21a594-03c0-40b6-9b00-5a5334f2bd36";

        private readonly UpdateManagerManagementComponent _updateManagerAdapter;
        private readonly LanroLia.Common.Task.ITaskManager _taskManager;

        public TaskService(IPlatform platform, UpdateManagerManagementComponent adapterInstance) : base(platform)
        {
            _updateManagerAdapter = adapterInstance;
            // Fetched once here, and GetTasks reads the platform's task list through it on every
            // call.
            _taskManager = platform.GetTaskManager();
        }

        public TaskModel GetTask(string taskId)
        {
            return _updateManagerAdapter.GetTask(taskId);
        }

        public TaskCollectionModel GetTasks()
        {
            // Each platform task is converted to its DTO, and the mapper then turns the DTOs into
            // REST task models. An empty task list gives an empty Members list.
            var tasks = _taskManager.GetTasks().Select(i => i.GetDto());
            
            var mappedTasks = _updateManagerAdapter.ModelsMapper.MapItems<TaskModel>(tasks);

            return new TaskCollectionModel() { Members = mappedTasks.ToList() };
        }

        public TaskModel GetTaskV1(string taskId)
        {
            // Constant pattern match with ordinal string equality. A null id, or any other id,
            // skips the view built from plugin state.
            if (taskId is CheckPackagesTaskId or UpdatePackagesTaskId)
            {
                var state = _updateManagerAdapter.ExecutePluginCommand<StateModel>(UpdateManagerCommandNames.GetState);
                // Built with the update task id whichever of the two ids was asked for. The
                // progress and result objects start empty and the switch fills them in.
                var task = new TaskModel(UpdatePackagesTaskId)
                {
                    Progress = new TaskProgressModel(),
                    Result = new TaskResultModel()
                };

                switch (state.State)
                {
                    case UpdaterState.Checking:
                        task.State = TaskModel.StateEnum.Running;
                        // Checking has no measured progress, so a fixed 50 percent is reported.
                        task.Progress.PercentComplete = 50;
                        break;
                    case UpdaterState.Updating:
                    {
                        // A second plugin call reads the live percentage, so an update at 37
                        // percent reports Running with 37.
                        var progressModel = _updateManagerAdapter.ExecutePluginCommand<ProgressModel>(UpdateManagerCommandNames.GetProgress);
                        task.State = TaskModel.StateEnum.Running;
                        task.Progress.PercentComplete = progressModel.PercentComplete;
                        break;
                    }
                    case UpdaterState.Failed:
                        task.State = TaskModel.StateEnum.Completed;
                        task.Progress.PercentComplete = 100;
                        task.Result = new TaskResultModel
                        {
                            Status = TaskResultStatusEnum.Failed,
                            StatusCode = 1,
                            ErrorMessage = state.ErrorMessage
                        };
                        break;
                    case UpdaterState.Done:
                        // Done is read differently per id. A finished update is reported as Failed
                        // with status code 1 and a message to reopen the page, while a finished
                        // check is a Success with status code 0.
                        if (taskId == UpdatePackagesTaskId)
                        {
                            task.State = TaskModel.StateEnum.Completed;
                            task.Progress.PercentComplete = 100;
                            task.Result = new TaskResultModel
                            {
                                Status = TaskResultStatusEnum.Failed,
                                StatusCode = 1,
                                ErrorMessage = "The update has been completed. Please close and reopen the page to access the updated web UI."
                            };
                        }
                        else
                        {
                            task.State = TaskModel.StateEnum.Completed;
                            task.Progress.PercentComplete = 100;
                            task.Result = new TaskResultModel
                            {
                                Status = TaskResultStatusEnum.Success,
                                StatusCode = 0
                            };
                        }
                        break;
                    case UpdaterState.Pending:
                        task.State = TaskModel.StateEnum.Running;
                        // Pending reports 1 percent rather than 0.
                        task.Progress.PercentComplete = 1;
                        break;
                    // Any other state is reported as a completed failure with a generic message
                    // pointing to the Update Manager logs.
                    default:
                        task.State = TaskModel.StateEnum.Completed;
                        task.Progress.PercentComplete = 100;
                        task.Result = new TaskResultModel
                        {
                            Status = TaskResultStatusEnum.Failed,
                            StatusCode = 1,
                            ErrorMessage = "An unexpected error has occurred. " +
                                           "For detailed information, download the Support bundle and check the Update Manager logs"
                        };
                        break;
                }
                return task;
            }
            return GetTask(taskId);
        }
    }
}
