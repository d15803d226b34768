/*
 * Adds a dedicated file target to the running NLog configuration at runtime. It routes loggers
 * whose names end in BashHelper or AptOutputValidator to that file. Call it once NLog's
 * configuration is loaded; later calls do nothing.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers;

public static class LogHelper
{
    #region Constants

    private const string BashFileTargetName = "bash_client";
    private const string BashClientLinFileName = "/var/log/miverel/miverel-updater/bash_client.log";
    private const string FileTargetLayout = "${var:VerboseLayout}";

    #endregion

    #region Public Methods

    public static void InitializeBashClientLog(string logFilePath)
    {
        try
        {
            // Returns early when a file target with this name already exists, so repeated calls
            // add no duplicate target or rules.
            if (LogManager.Configuration.FindTargetByName(BashFileTargetName) is FileTarget)
                return;

            // A null or empty path falls back to the fixed Linux log path.
            var fileName = string.IsNullOrEmpty(logFilePath) ? BashClientLinFileName : logFilePath;

            var bashTarget = new FileTarget(BashFileTargetName)
            {
                Layout = FileTargetLayout,
                FileName = fileName
            };

            LogManager.Configuration.AddTarget(bashTarget);

            var rules = new List<LoggingRule>
            {
                new("*.BashHelper", LogLevel.Trace, LogLevel.Fatal, bashTarget) { Final = true },
                new("*.AptOutputValidator", LogLevel.Trace, LogLevel.Fatal, bashTarget) { Final = true }
            };

            // Inserting at index 0 puts these rules ahead of existing ones, and Final stops
            // matching events at them, so they reach only this file.
            foreach (var rule in rules)
                LogManager.Configuration.LoggingRules.Insert(0, rule);

            // Loggers created before this call keep their old rules until reconfigured here.
            LogManager.ReconfigExistingLoggers();
        }
        catch (Exception ex)
        {
            // Failures are logged rather than rethrown, so the caller continues without the
            // dedicated file.
            LogManager.GetLogger(BashFileTargetName)?.Error($"Failed to initialize BashClient logger: {ex.Message}");
        }
    }

    #endregion
}
