/*
 * Builds the plugin component for the update manager under the name
 * "LanroLia.UpdateManagerPlugin", which the two nameof expressions produce. Its constructor gets
 * the task manager and the plugins service from the platform, then asks the plugins service for
 * the uid registered under UpdateManagerInterfaceProvider.ProviderUid.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;


namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Components
{
    public sealed class UpdateManagerManagementComponent : PlatformPluginComponentAdapter
    {
        #region private fields

        private LanroLia.Common.ComponentModel.ComponentUid _pluginUid;
        private LanroLia.Common.Task.ITaskManager _taskManager;
        private LanroLia.Common.Services.IPluginsService _pluginService;
        #endregion

        #region ctor
        public UpdateManagerManagementComponent(IPlatform platform, IModelsMapper mapper = default)
            : base($"{nameof(LanroLia)}.{nameof(UpdateManager)}Plugin", platform, mapper)
        {
            // Platform is read only after the base constructor has run. Each null-conditional step
            // leaves its field unset when the value it depends on is missing, so a null platform
            // leaves all three fields unset.
            _taskManager = Platform?.GetTaskManager();
            _pluginService = Platform?.Services.GetService<LanroLia.Common.Services.IPluginsService>();
            _pluginUid = _pluginService?.LookupPlugin(UpdateManagerInterfaceProvider.ProviderUid);
        }
        #endregion
    }
}
