using LanroLia.Common.Data.Model;
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models
{
    /// <summary>
    /// State of the updater. The numbers line up with the plug-in's states that have no name here:
    /// Initialization is Pending, Ready is Done and Installing is Updating.
    /// </summary>
    public enum UpdaterState
    {
        /// <summary>Not initialized.</summary>
        None = 0,
        /// <summary>Initialization is running.</summary>
        Pending = 1,
        /// <summary>Ready.</summary>
        Done = 2,
        /// <summary>Checking for updates.</summary>
        Checking = 3,
        /// <summary>Installing updates.</summary>
        Updating = 4,
        /// <summary>The last operation failed.</summary>
        Failed = 5
    }

    /// <summary>
    /// State of the running operation.
    /// </summary>
    public enum ProgressState
    {
        /// <summary>The operation is running.</summary>
        InProgress = 0,
        /// <summary>The operation is complete.</summary>
        Complete
    }

    /// <summary>
    /// State of the updater.
    /// </summary>
    public class StateModel
    {
        /// <summary>Updater state.</summary>
        public UpdaterState State { get; set; }

        /// <summary>Whether a reboot is required.</summary>
        public bool RebootRequired { get; set; }

        /// <summary>Error message.</summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Progress of the installation.
    /// </summary>
    public class ProgressModel
    {
        /// <summary>Percent complete [0..100].</summary>
        public int PercentComplete { get; set; }

        /// <summary>State of the operation.</summary>
        public ProgressState State { get; set; }
    }

    /// <summary>
    /// Packages of every origin.
    /// </summary>
    public class UpdatePackageCollectionModel : ModelObject
    {
        /// <summary>Origins.</summary>
        public List<OriginPackageInfo> Origins { get; set; }
    }

    /// <summary>
    /// Packages of one origin.
    /// </summary>
    public class OriginPackageInfo
    {
        /// <summary>Origin id.</summary>
        public string Id { get; set; }

        /// <summary>Origin name.</summary>
        public string Name { get; set; }

        /// <summary>Packages with their versions.</summary>
        public List<PackageVersions> Packages { get; set; }

        /// <summary>Script run after the update.</summary>
        public string PostUpdateScript { get; set; }
    }

    /// <summary>
    /// Installed and available versions of a package.
    /// </summary>
    public class PackageVersions
    {
        /// <summary>Package name.</summary>
        public string PackageName { get; set; }

        /// <summary>Installed version.</summary>
        public string InstalledVersion { get; set; }

        /// <summary>Available version.</summary>
        public string AvailableVersion { get; set; }
    }

    /// <summary>
    /// What to install.
    /// </summary>
    public class UpdatePackagesSettingsModel
    {
        /// <summary>Reboot when the update requires it.</summary>
        public bool PerformRebootIfRequired { get; set; }

        /// <summary>Wait for the installed services to start.</summary>
        public bool WaitForServices { get; set; }

        /// <summary>Origins with the packages to install.</summary>
        public List<OriginPackageInfo> Origins { get; set; }
    }
}
