/*
 * Level, path and rotation options for the bash client log, defaulting to
 * DefaultBashClientLogSettings values and a fresh rotation object.
 */
using NLog;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;

public sealed class BashClientLogSettings
{
    public LogLevel LogLevel { get; set; } = DefaultBashClientLogSettings.LogLevel;

    public string FileName { get; set; } = DefaultBashClientLogSettings.FileName;

    public BashClientLogRotateSettings LogRotate { get; set; } = new BashClientLogRotateSettings();
}
