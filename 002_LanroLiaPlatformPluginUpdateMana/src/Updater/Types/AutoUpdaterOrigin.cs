using System;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

/// <summary>
/// Immutable origin settings with a mutable last check time that the caller stamps after each
/// check.
/// </summary>
public class AutoUpdaterOrigin
{
    /// <summary>
    /// Id of the origin to update
    /// </summary>
    public string Id { get; }
    
    /// <summary>
    /// Name of the origin to update
    /// </summary>
    public string Name { get; }
    
    /// <summary>
    /// Whether to check for updates on startup updating service 
    /// </summary>
    public bool CheckForUpdatesOnStartup { get; }
    
    /// <summary>
    /// How often to check for updates in hours
    /// </summary>
    public int CheckPeriodHours { get; }
    
    /// <summary>
    /// Whether the origin should be updated automatically
    /// </summary>
    public bool AutoUpdateEnabled { get; }
    
    /// <summary>
    /// Path to the script being run after update
    /// </summary>
    public string PostUpdateScript { get; }
    
    /// <summary>
    /// Last time when the origin has been checked for updates on server
    /// </summary>
    public DateTime LastTimeCheckedUtc { get; private set; }

    public AutoUpdaterOrigin(string id, string name, bool checkForUpdatesOnStartup, int checkPeriodHours, bool autoUpdateEnabled, string postUpdateScript)
    {
        Id = id;
        Name = name;
        CheckForUpdatesOnStartup = checkForUpdatesOnStartup;
        CheckPeriodHours = checkPeriodHours;
        AutoUpdateEnabled = autoUpdateEnabled;
        PostUpdateScript = postUpdateScript;
    }

    public void UpdateLastTimeChecked()
    {
        // Stored in UTC so period checks do not depend on the local time zone.
        LastTimeCheckedUtc = DateTime.UtcNow;
    }

    public override string ToString() => $"{Name} ({Id})";
}
