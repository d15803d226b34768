/*
 * One package's installed and available version strings, parsed from host output.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class PackageVersions
{
    public string PackageName { get; set; }
    public string InstalledVersion { get; set; }
    public string AvailableVersion { get; set; }
}
