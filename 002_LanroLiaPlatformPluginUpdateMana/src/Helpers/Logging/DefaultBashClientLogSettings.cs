/*
 * Default values for the bash client log: file and archive paths, the NLog layout, size-based
 * rotation with ten kept archives, and the target name. BashLogFactory uses that name both as the
 * logger name and to detect prior setup.
 */
using NLog;
using NLog.Targets;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;

internal static class DefaultBashClientLogSettings
{
    public const string FileTargetLayout = "${var:VerboseLayout}";

    public const string FileName = "/var/log/miverel/miverel-updater/bash_client.log";

    /// <summary>
    /// {#} is NLog's archive number placeholder, filled from date plus sequence under
    /// DateAndSequence numbering.
    /// </summary>
    public const string ArchiveFileName = "/var/log/miverel/miverel-updater/bash_client.log.{#}.zip";

    public const long ArchiveAboveSize = 20 * 1024 * 1024; // 20 MB

    public const ArchiveNumberingMode ArchiveNumbering = ArchiveNumberingMode.DateAndSequence;

    public const bool ArchiveOldFileOnStartup = false;

    public const string ArchiveDateFormat = "yyyy_MM_dd";

    public const int MaxArchiveFiles = 10;

    public const bool EnableArchiveFileCompression = true;

    public const string FileTargetName = "bash_client";

    public static readonly LogLevel LogLevel = LogLevel.Debug;
}
