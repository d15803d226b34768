// Stand-in for the vendor platform: REST model of a platform task.
namespace LanroLia.Common.Data.Model.Platform
{
    /// <summary>A platform task as the REST layer shows it.</summary>
    public class TaskModel : ModelObject
    {
        public TaskModel()
        {
        }

        public TaskModel(string id)
        {
            Id = id;
        }

        /// <summary>State of a task.</summary>
        public enum StateEnum
        {
            Running,
            Completed
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public StateEnum State { get; set; }

        public TaskProgressModel Progress { get; set; }

        /// <summary>Set once the task has completed.</summary>
        public TaskResultModel Result { get; set; }
    }

    /// <summary>Progress of a task.</summary>
    public class TaskProgressModel
    {
        public int PercentComplete { get; set; }
    }

    /// <summary>Outcome of a completed task.</summary>
    public class TaskResultModel
    {
        public TaskResultStatusEnum Status { get; set; }

        /// <summary>0 on success, otherwise non-zero.</summary>
        public int StatusCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>The value the task's command produced.</summary>
        public object Value { get; set; }
    }

    /// <summary>Outcome status of a task.</summary>
    public enum TaskResultStatusEnum
    {
        Success,
        Failed,
        Error
    }

    /// <summary>A list of tasks.</summary>
    public class TaskCollectionModel : ModelCollection<TaskModel>
    {
    }
}
