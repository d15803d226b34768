// Stand-in for the vendor platform: command execution context, progress and responses.
using LanroLia.Common.DTO;

namespace LanroLia.Common.Command
{
    /// <summary>What a running command sees of the platform.</summary>
    public interface ICommandExecutionContext
    {
        /// <summary>Reports the command's progress to its task.</summary>
        IProgress<CommandProgress> TaskProgress { get; }
    }

    /// <summary>Progress of a command, in percent, with an optional message.</summary>
    public class CommandProgress
    {
        public CommandProgress(uint percent)
            : this(percent, null)
        {
        }

        public CommandProgress(uint percent, string message)
        {
            Percent = Math.Min(percent, 100u);
            Message = message;
        }

        public uint Percent { get; }
        public string Message { get; }
    }

    /// <summary>Response of a command: its operation result and, when it runs as a task, the task id.</summary>
    public class CommandResponse
    {
        public DtoOperationResult OperationResult { get; set; }

        public string TaskId { get; set; }

        public static CommandResponse CreateCompleteResponse(DtoOperationResult result) => new CommandResponse { OperationResult = result };

        public static CommandResponse CreateFailResponseWithOperationResult(Exception exception) =>
            new CommandResponse { OperationResult = DtoOperationResult.Failed(exception?.Message) };
    }

    /// <summary>Checks command responses.</summary>
    public static class CommandHelper
    {
        /// <summary>Throws when the response is missing or reports a failure.</summary>
        public static void ValidateOperationResultValue(CommandResponse response)
        {
            if (response?.OperationResult == null)
            {
                throw new InvalidOperationException("The command returned no result.");
            }

            if (!response.OperationResult.IsSuccess())
            {
                throw new InvalidOperationException(response.OperationResult.Message);
            }
        }
    }
}
