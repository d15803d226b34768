/*
 * Serves updater tasks, hidden from API explorer output: a single task by id and the full list
 * under api/v2/tasks, plus a v1 single-task route. Each action calls the ITaskService that the
 * base controller exposes as Service. Single-task lookups pass their result and the taskId to the
 * inherited OkOrNotFound helper, while the list is returned as 200 unchecked. All three actions
 * carry AuthorizeLocalhost.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Filters;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// Updater Tasks.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v2/tasks")]
    public class TasksController : UpdateManagerModelController<TaskModel, ITaskService>
    {
        /// <summary>
        /// The base fixes the service root, so only the platform and repository pass through;
        /// TaskModel is the item type argument given to the base.
        /// </summary>
        public TasksController(IPlatform platform, IDataServiceRepository repository)
            : base(platform, repository)
        {
        }

        /// <summary>
        /// Get Task progress calculation result by Task Id.
        /// </summary>
        /// <param name="taskId">Task Id.</param>
        /// <returns>Task Progress calculation result.</returns>
        [HttpGet("{taskId}")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetTask([FromRoute][Required] string taskId)
        {
            // taskId is bound from the route segment and marked Required for model validation.
            var result = Service.GetTask(taskId);

            return OkOrNotFound(result, taskId);
        }

        /// <summary>
        /// Get All Tasks that exist on the system.
        /// </summary>
        [HttpGet]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(TaskCollectionModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetTasks()
        {
            // The whole collection comes back in one response; no paging or filtering is done
            // here.
            var result = Service.GetTasks();

            return Ok(result);
        }

        /// <summary>
        /// Get status of asynchronous Service operations
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        [HttpGet("/api/v1/tasks/{taskId}")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetTaskV1([FromRoute][Required] string taskId)
        {
            // The route template starts with '/', so it ignores the controller's api/v2/tasks
            // prefix and serves /api/v1/tasks/{taskId}. It uses the service's separate GetTaskV1
            // lookup.
            var result = Service.GetTaskV1(taskId);

            return OkOrNotFound(result, taskId);
        }
    }
}
