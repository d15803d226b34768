// Stand-in for the vendor platform: outcome of a plug-in command as the REST layer sees it.
namespace LanroLia.Common.InterfaceProvider.Rest.Models
{
    /// <summary>Whether a command succeeded, and why not.</summary>
    public class CommandResult
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }
    }
}
