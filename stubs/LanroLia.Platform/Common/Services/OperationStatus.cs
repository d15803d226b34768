// Stand-in for the vendor platform: result of an operation that can fail.
namespace LanroLia.Common.Services
{
    /// <summary>Outcome of an operation: a result on success, a message on failure.</summary>
    public class OperationStatus<T>
    {
        private OperationStatus(bool isSuccess, string message, T result)
        {
            IsSuccess = isSuccess;
            Message = message;
            Result = result;
        }

        public bool IsSuccess { get; }
        public string Message { get; }
        public T Result { get; }

        /// <summary>A successful outcome carrying <paramref name="result"/>.</summary>
        public static OperationStatus<T> Success(T result)
        {
            return new OperationStatus<T>(true, null, result);
        }

        /// <summary>A failed outcome carrying <paramref name="message"/>.</summary>
        public static OperationStatus<T> Fail(string message)
        {
            return new OperationStatus<T>(false, message, default);
        }

        /// <summary>The result when successful, otherwise <paramref name="defaultValue"/>.</summary>
        public T GetResult(T defaultValue)
        {
            return IsSuccess ? Result : defaultValue;
        }
    }
}
