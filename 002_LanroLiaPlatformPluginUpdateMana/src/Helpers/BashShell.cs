/*
 * Wraps BashHelper behind IBashShell. Every command runs with the timeout in seconds given to the
 * constructor, which defaults to 30.
 */
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using LanroLia.Utils.Linux;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers
{
    internal class BashShell : IBashShell
    {
        private const int DefaultTimeoutInSec = 30;

        private int _timeoutInSec;

        public BashShell(int timeoutInSec = DefaultTimeoutInSec)
        {
            _timeoutInSec = timeoutInSec;
        }

        public void ExecuteBashCommand(string command)
        {
            BashHelper.ExecuteBashCommand(command, _timeoutInSec);
        }

        public string ExecuteBashCommandWithRedirectOutput(string command)
        {
            // Passes true as the middle argument and returns whatever string BashHelper produces.
            return BashHelper.ExecuteBashCommandWithRedirectOutput(command, true, _timeoutInSec);
        }
    }
}
