/*
 * Declares the event data service: events filtered by an EventQuery, and alerts, both returned as
 * EventCollection.
 */
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    public interface IEventService : IDataService
    {
        EventCollection GetEvents(EventQuery eventQuery);
        EventCollection GetAlerts();
    }
}
