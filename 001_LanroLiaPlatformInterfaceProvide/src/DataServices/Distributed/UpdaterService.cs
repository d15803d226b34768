/*
 * Forwards package operations to the update manager plugin as named commands through the
 * management component. The plain methods return the plugin's own result models. The v1 methods
 * send the same commands but return an AsyncResult carrying one of TaskService's fixed task ids,
 * which clients then poll through TaskService.GetTaskV1.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.InterfaceProvider.Rest.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.Plugin.UpdateManager.DTO;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed
{
    public class UpdaterService : DistributedDataService<UpdatePackageCollectionModel>, IUpdaterService
    {
        private readonly UpdateManagerManagementComponent _updateManagerAdapter;

        private IModelsMapper Mapper => _updateManagerAdapter.ModelsMapper;

        public UpdaterService(IPlatform platform, UpdateManagerManagementComponent adapterInstance) : base(platform)
        {
            _updateManagerAdapter = adapterInstance;
        }

        public UpdatePackageCollectionModel GetPackages()
        {
            return _updateManagerAdapter.ExecutePluginCommand<UpdatePackageCollectionModel>(UpdateManagerCommandNames.GetPackages);
        }

        public StateModel GetState()
        {
            return _updateManagerAdapter.ExecutePluginCommand<StateModel>(UpdateManagerCommandNames.GetState);
        }

        public ProgressModel GetProgress()
        {
            return _updateManagerAdapter.ExecutePluginCommand<ProgressModel>(UpdateManagerCommandNames.GetProgress);
        }

        public CommandResult CheckPackages()
        {
            return _updateManagerAdapter.ExecutePluginCommand(UpdateManagerCommandNames.CheckPackages);
        }
        public CommandResult UpdatePackages(UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            // The REST settings model is mapped to the plugin's DtoUpdatePackagesSettings before
            // sending, and UpdatePackagesV1 uses the same mapping.
            return _updateManagerAdapter.ExecutePluginCommand(UpdateManagerCommandNames.UpdatePackages,
                Mapper.Map<DtoUpdatePackagesSettings>(updatePackagesSettingsModel));
        }

        public UpdatePackageCollectionModel GetPackagesV1()
        {
            return GetPackages();
        }

        public AsyncResult CheckPackagesV1()
        {
            // The CommandResult is not inspected here. Progress and outcome are read later by
            // polling the returned id.
            _updateManagerAdapter.ExecutePluginCommand(UpdateManagerCommandNames.CheckPackages);
            return new AsyncResult(TaskService.CheckPackagesTaskId);
        }

        public AsyncResult UpdatePackagesV1(UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            _updateManagerAdapter.ExecutePluginCommand(UpdateManagerCommandNames.UpdatePackages,
                Mapper.Map<DtoUpdatePackagesSettings>(updatePackagesSettingsModel));
            // Returns the fixed update task id, which TaskService.GetTaskV1 maps onto the plugin's
            // current state and progress.
            return new AsyncResult(TaskService.UpdatePackagesTaskId);
        }
    }
}
