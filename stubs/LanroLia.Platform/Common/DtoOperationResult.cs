// Stand-in for the vendor platform: the result of a command.
using LanroLia.DTO;

namespace LanroLia.Common.DTO
{
    /// <summary>Outcome of an operation, with the value it produced.</summary>
    public class DtoOperationResult : DtoBase
    {
        private readonly bool _isSuccess;

        public DtoOperationResult(bool isSuccess, string message)
        {
            _isSuccess = isSuccess;
            Message = message;
        }

        public string Message { get; set; }

        public object Value { get; set; }

        public bool IsSuccess() => _isSuccess;

        public static DtoOperationResult Complete() => new DtoOperationResult(true, string.Empty);

        public static DtoOperationResult Complete(object value) => new DtoOperationResult(true, string.Empty) { Value = value };

        public static DtoOperationResult Failed(string message) => new DtoOperationResult(false, message);
    }
}
