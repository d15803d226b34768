// Stand-in for the vendor platform: runs shell commands through /bin/bash.
using System.Diagnostics;
using LanroLia.Common.Log;

namespace LanroLia.Utils.Linux
{
    /// <summary>Runs shell commands through <c>/bin/bash -c</c>.</summary>
    public static class BashHelper
    {
        private const string LoggerName = "LanroLia.Utils.Linux.BashHelper";

        /// <summary>Runs <paramref name="command"/>; throws <see cref="BashExecuteCommandException"/> on failure or timeout.</summary>
        public static void ExecuteBashCommand(string command, int timeoutSec)
        {
            Run(command, false, timeoutSec);
        }

        /// <summary>
        /// Runs <paramref name="command"/> and returns its standard output (followed by its standard error when
        /// <paramref name="redirectErrors"/> is true). A timeout of zero or less waits without limit.
        /// </summary>
        public static string ExecuteBashCommandWithRedirectOutput(string command, bool redirectErrors, int timeoutSec)
        {
            return Run(command, redirectErrors, timeoutSec);
        }

        private static string Run(string command, bool redirectErrors, int timeoutSec)
        {
            ArgumentNullException.ThrowIfNull(command);
            var logger = PlatformLogManager.GetDefaultLogger(LoggerName);
            logger.Info("Executing: {0}", command);

            var startInfo = new ProcessStartInfo("/bin/bash")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = false,
                CreateNoWindow = true
            };
            startInfo.ArgumentList.Add("-c");
            startInfo.ArgumentList.Add(command);
            startInfo.Environment["DEBIAN_FRONTEND"] = "noninteractive";

            using var process = new Process { StartInfo = startInfo };
            process.Start();
            var stdoutTask = process.StandardOutput.ReadToEndAsync();
            var stderrTask = process.StandardError.ReadToEndAsync();

            var timeoutMs = timeoutSec > 0 ? timeoutSec * 1000 : Timeout.Infinite;
            var watch = Stopwatch.StartNew();
            var finished = process.WaitForExit(timeoutMs);
            if (finished)
            {
                var remaining = timeoutMs == Timeout.Infinite
                    ? Timeout.Infinite
                    : Math.Max(0, timeoutMs - (int)watch.ElapsedMilliseconds);
                // Output pipes may still be held open by background children of the command.
                finished = Task.WaitAll(new Task[] { stdoutTask, stderrTask }, remaining);
            }
            if (!finished)
            {
                try
                {
                    process.Kill(true);
                }
                catch (InvalidOperationException)
                {
                    // Already exited.
                }
                var message = $"Command '{command}' timed out after {timeoutSec} s.";
                logger.Error(message);
                throw new BashExecuteCommandException(message);
            }

            var stdout = stdoutTask.Result;
            var stderr = stderrTask.Result;
            logger.Info("Command '{0}' exited with code {1}. Output: {2}{3}", command, process.ExitCode, stdout, stderr);
            if (process.ExitCode != 0)
            {
                throw new BashExecuteCommandException(
                    $"Command '{command}' failed with exit code {process.ExitCode}. Output: {stdout}{stderr}");
            }
            return redirectErrors ? stdout + stderr : stdout;
        }
    }
}
