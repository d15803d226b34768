/*
 * Declares an updater data-service contract for listing packages, reading state and progress, and
 * starting package checks and updates.
 */
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.InterfaceProvider.Rest.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    public interface IUpdaterService : IDataService
    {
        UpdatePackageCollectionModel GetPackages();
        StateModel GetState();
        ProgressModel GetProgress();
        CommandResult CheckPackages();
        CommandResult UpdatePackages(UpdatePackagesSettingsModel updatePackagesSettingsModel);
        UpdatePackageCollectionModel GetPackagesV1();
        /// <summary>
        /// The V1 check and update methods return AsyncResult instead of CommandResult, while both
        /// update methods take the same settings model.
        /// </summary>
        AsyncResult CheckPackagesV1();
        AsyncResult UpdatePackagesV1(UpdatePackagesSettingsModel updatePackagesSettingsModel);
    }
}   
