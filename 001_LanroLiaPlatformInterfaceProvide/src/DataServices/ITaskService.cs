/*
 * Declares a data-service contract for reading tasks: one by string id, in two forms, or the whole
 * collection.
 */
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    public interface ITaskService : IDataService
    {
        TaskModel GetTask(string taskId);
        TaskCollectionModel GetTasks();
        TaskModel GetTaskV1(string taskId);
    }
}
