// Stand-in for the vendor platform: REST model of an error response.
namespace LanroLia.Common.Data.Model.Platform
{
    /// <summary>Body of an error response.</summary>
    public class ErrorModel : ModelObject
    {
        /// <summary>Kind of error.</summary>
        public enum ErrorCodeEnum
        {
            CommandFailed
        }

        public ErrorCodeEnum ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
