/*
 * Holds the NLog file-archiving options that BashLogFactory copies onto its FileTarget. Each
 * property starts at its DefaultBashClientLogSettings constant, so binding overrides only the keys
 * present.
 */
using NLog.Targets;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers.Logging;

public sealed class BashClientLogRotateSettings
{
    public bool ArchiveOldFileOnStartup { get; set; } = DefaultBashClientLogSettings.ArchiveOldFileOnStartup;

    public string ArchiveFileName { get; set; } = DefaultBashClientLogSettings.ArchiveFileName;

    /// <summary>
    /// In bytes; the default is 20 * 1024 * 1024 = 20971520.
    /// </summary>
    public long ArchiveAboveSize { get; set; } = DefaultBashClientLogSettings.ArchiveAboveSize;

    public ArchiveNumberingMode ArchiveNumbering { get; set; } = DefaultBashClientLogSettings.ArchiveNumbering;

    public string ArchiveDateFormat { get; set; } = DefaultBashClientLogSettings.ArchiveDateFormat;

    public int MaxArchiveFiles { get; set; } = DefaultBashClientLogSettings.MaxArchiveFiles;

    public bool EnableArchiveFileCompression { get; set; } = DefaultBashClientLogSettings.EnableArchiveFileCompression;
}
