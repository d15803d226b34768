/*
 * One configured origin: its repositories feed the host component, SelectedPackages names the
 * packages to track, and SelectedPackagesWithVersion is rebuilt by Updater from parsed host output
 * on every load. PostUpdateScript runs after that origin's packages are installed.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

public class OriginPackage
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string SourcesListName { get; set; }
    public List<string> Repositories { get; set; }
    public bool CheckForUpdatesOnStartup { get; set; }
    public string CheckPeriod { get; set; }
    public bool AutoupdateEnabled { get; set; }
    public List<string> SelectedPackages { get; set; }
    public List<PackageVersions> SelectedPackagesWithVersion { get; set; }
    public bool DownloadAvailPackages { get; set; }
    public List<UpdateOptionsPackage> UpdateOptions { get; set; }
    public string PostUpdateScript { get; set; }

    public override string ToString() => $"{Name} ({Id})";
}
