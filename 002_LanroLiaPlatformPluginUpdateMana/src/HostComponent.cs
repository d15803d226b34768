/*
 * Runs package and system operations on the host by building shell command strings and passing
 * them to an injected bash shell. Every caller-supplied value goes through Quote before it reaches
 * the command line. UpdatePackageInfo and InstallPackageByScheduler capture the command output and
 * hand it to an apt output validator built from the repository list, which throws when a listed
 * repository reports an error.
 */
using System.Collections.Generic;
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using LanroLia.Platform.Plugin.UpdateManager.Validators;

namespace LanroLia.Platform.Plugin.UpdateManager
{
    internal class HostComponent : IHostComponent
    {
        private IBashShell _bashShell;
        private AptOutputValidator _aptOutputValidator;

        public HostComponent(IBashShell bashShell, List<string> repositories)
        {
            _bashShell = bashShell;
            _aptOutputValidator = new AptOutputValidator(repositories);
        }

        public string GetPackageInfo()
        {
            return _bashShell.ExecuteBashCommandWithRedirectOutput("sudo apt-show-versions");
        }

        public void InstallPackage(string packageName, string version)
        {
            _bashShell.ExecuteBashCommand($"sudo apt install -y {Quote(packageName)}={Quote(version)}");
        }

        public void UpdatePackageInfo()
        {
            var output = _bashShell.ExecuteBashCommandWithRedirectOutput("sudo apt update");
            _aptOutputValidator.ValidateAptUpdateOutput(output);
        }
        
        public void InstallPackageByScheduler(string packageName)
        {
            var command = $"sudo apt install {Quote(packageName)} -y";
            // The whole install command is quoted as one argument for echo and piped to at, which
            // queues it as a job to run now instead of running it inside this call; the captured
            // output is what this pipeline prints.
            var output =_bashShell.ExecuteBashCommandWithRedirectOutput($"echo {Quote(command)} | at -M now");
            _aptOutputValidator.ValidateAptUpdateOutput(output);
        }

        public void ExecuteScript(string scriptPath)
        {
            _bashShell.ExecuteBashCommand($"sudo bash {Quote(scriptPath)}");
        }

        public void Reboot()
        {
            _bashShell.ExecuteBashCommand("sudo reboot");
        }

        public void RestartService(string serviceName)
        {
            _bashShell.ExecuteBashCommand($"sudo systemctl restart {Quote(serviceName)}");
        }

        private static string Quote(string value)
        {
            // Wraps the value in single quotes and turns each embedded quote into '\'' (close,
            // escaped quote, reopen), so O'Neil becomes 'O'\''Neil'; null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }
    }
}
