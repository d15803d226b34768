// Stand-in for the vendor platform: error raised when a shell command fails.
namespace LanroLia.Utils.Linux
{
    /// <summary>Raised when a bash command fails or times out.</summary>
    public class BashExecuteCommandException : Exception
    {
        public BashExecuteCommandException(string message) : base(message)
        {
        }
    }
}
