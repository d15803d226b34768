/*
 * Request entry naming a package with its current and available version strings.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.RequestTypes;

internal class PackagesInfo
{
    public string Name { get; set; }    
    public string CurrentVersion { get; set; }    
    public string AvailableVersion { get; set; }    
}
