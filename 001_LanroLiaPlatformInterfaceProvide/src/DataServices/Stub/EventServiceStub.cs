/*
 * Serves events from stub data stored under the "events" key, after giving them fresh timestamps
 * when the service is built. The constructor spaces the stored events 15 minutes apart, starting
 * two hours before now, and writes them back so later queries see those times. Date range queries
 * and the alert list both filter this stored list.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Stub
{
    internal sealed class EventServiceStub : StubDataService, IEventService
    {
        private readonly Dictionary<string, DateTimeOffset> _eventTimes;

        public EventServiceStub(IPlatform platform,
                                IStubDataProvider dataProvider)

            : base(platform, dataProvider)
        {
            _eventTimes = new Dictionary<string, DateTimeOffset>();

            var events = GetEvents();

            // Each event gets the current time and then the time moves on 15 minutes, so the first
            // event is at now minus 2 hours and the second at minus 1 hour 45. The dictionary
            // entry is taken after the move, and a repeated Id makes Add throw.
            var eventDateTime = DateTimeOffset.UtcNow.AddHours(-2);

            foreach (var ei in events)
            {
                ei.Time = eventDateTime;

                eventDateTime = eventDateTime.AddMinutes(15);

                _eventTimes.Add(ei.Id, eventDateTime);
            }

            DataProvider.SaveData("events", events);
        }

        public EventCollection GetEvents(EventQuery eventQuery)
        {
            var events = GetEvents();

            var result = new EventCollection();

            // Both bounds are inclusive, so an event exactly at DateTimeFrom or DateTimeTo is
            // kept.
            result.Members = events.Where(i => i.Time >= eventQuery.DateTimeFrom && i.Time <= eventQuery.DateTimeTo).ToList();

            return result;
        }

        public EventCollection GetAlerts()
        {
            var result = new EventCollection();

            // IsAlert returns false for each event, so Members is an empty list.
            result.Members = GetEvents().Where(IsAlert).ToList();

            return result;
        }

        private List<EventInfo> GetEvents()
        {
            return GetDataItems<EventInfo>("events");
        }

        private static bool IsAlert(EventInfo ei)
        {
            return false;
        }
    }
}
