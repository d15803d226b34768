using System;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

/// <summary>
/// Immutable updater service settings; only the last check time changes after construction.
/// </summary>
public class UpdaterServiceConfig
{
    /// <summary>
    /// Product ID which origins we need to update
    /// </summary>
    public string ProductId { get; }
    
    /// <summary>
    /// Config ID which origins we need to update
    /// </summary>
    public string ConfigId { get; }
    
    /// <summary>
    /// Origin ID on updater config
    /// </summary>
    public string UpdaterOriginId { get; }
    
    /// <summary>
    /// Systemd service name on updater
    /// </summary>
    public string UpdaterServiceName { get; }
    
    /// <summary>
    /// URL where to download configuration file
    /// </summary>
    public string ConfigUrl { get; }
    
    /// <summary>
    /// Whether old versions of config should be kept on the server
    /// </summary>
    public bool KeepOldConfigs { get; }
    
    /// <summary>
    /// Period between checking for config
    /// </summary>
    public int CheckPeriodHours { get; }
    
    /// <summary>
    /// Last time when the config has been checked on the server. Used to check if the config should be refreshed
    /// </summary>
    public DateTime LastTimeCheckedUtc { get; private set; }

    public UpdaterServiceConfig(string productId, string configId, string updaterOriginId, string updaterServiceName,
        string configUrl, bool keepOldConfigs, int checkPeriodHours)
    {
        ProductId = productId;
        ConfigId = configId;
        UpdaterOriginId = updaterOriginId;
        UpdaterServiceName = updaterServiceName;
        ConfigUrl = configUrl;
        KeepOldConfigs = keepOldConfigs;
        CheckPeriodHours = checkPeriodHours;
    }

    /// <summary>
    /// Sets current time as the last config check time
    /// </summary>
    public void UpdateLastTimeChecked()
    {
        // UTC keeps the CheckPeriodHours comparison independent of the local time zone.
        LastTimeCheckedUtc = DateTime.UtcNow;
    }
}
