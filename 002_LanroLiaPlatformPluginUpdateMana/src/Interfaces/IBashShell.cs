/*
 * Contract for running a bash command with or without a string result.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Interfaces
{
    public interface IBashShell
    {
        void ExecuteBashCommand(string command);
        string ExecuteBashCommandWithRedirectOutput(string command);
    }
}
