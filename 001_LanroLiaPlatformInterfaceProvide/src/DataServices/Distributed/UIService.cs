/*
 * Holds the update manager management component and exposes its models mapper through a private
 * property. The class declares nothing beyond its constructor and that property.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed
{
    internal sealed class UIService : DataServiceBase, IUIService
    {
        private readonly UpdateManagerManagementComponent _updateManagerAdapter;

        private IModelsMapper Mapper => _updateManagerAdapter.ModelsMapper;

        public UIService(UpdateManagerManagementComponent adapterInstance)
        {
            _updateManagerAdapter = adapterInstance;
        }
    }
}
