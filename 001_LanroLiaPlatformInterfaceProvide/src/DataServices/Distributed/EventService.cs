/*
 * Provides the event service on the distributed data-service base, wired to the update manager
 * management component. The component is kept so that its models mapper can be reached through the
 * Mapper property, and the platform is handed to the base constructor.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Utils;
using System;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed
{
    internal sealed class EventService : DistributedDataService<EventInfo>, IEventService
    {
        private readonly UpdateManagerManagementComponent _updateManagerAdapter;
        /// <summary>
        /// Read on each access, so it reflects whatever mapper the component holds at that moment.
        /// </summary>
        private IModelsMapper Mapper => _updateManagerAdapter.ModelsMapper;

        public EventService(IPlatform platform, UpdateManagerManagementComponent adapter) : base(platform)
        {
            _updateManagerAdapter = adapter;
        }

        public EventCollection GetEvents(EventQuery eventQuery)
        {
            throw new NotImplementedException();
        }

        public EventCollection GetAlerts()
        {
            throw new NotImplementedException();
        }
    }
}
