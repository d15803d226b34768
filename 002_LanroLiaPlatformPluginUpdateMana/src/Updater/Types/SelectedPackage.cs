
/*
 * Pairs a package name with a minimum installed version, both strings.
 */
namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class SelectedPackage
{
    public string Name { get; set; }
    public string MinInstalledVersion { get; set; }
}
