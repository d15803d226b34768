namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Models
{
    /// <summary>
    /// Result of an asynchronous operation: the id of the task to follow.
    /// </summary>
    public class AsyncResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncResult"/> class.
        /// </summary>
        /// <param name="taskId">Task id.</param>
        public AsyncResult(string taskId)
        {
            TaskId = taskId;
        }

        /// <summary>
        /// Gets the task id.
        /// </summary>
        public string TaskId { get; }
    }
}
