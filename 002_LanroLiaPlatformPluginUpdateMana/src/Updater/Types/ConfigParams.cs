/*
 * Settings read from appsettings.json at startup; UpdaterManager uses ProductId and ConfigId to
 * locate the per-product config file.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class ConfigParams
{
    public string ProductName { get; set; }
    public string ProductVersion { get; set; }
    public string ProductDescription { get; set; }
    public string ProductId { get; set; }
    public string ConfigUrl { get; set; }
    public bool KeepOldConfigs { get; set; }
    public int ConfigCheckPeriod { get; set; }
    public string ConfigId { get; set; }
}
