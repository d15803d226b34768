using LanroLia.Common.Data.Model;
using System;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Models
{
    /// <summary>
    /// An event of the service.
    /// </summary>
    public class EventInfo : ModelObject
    {
        /// <summary>Event id.</summary>
        public string Id { get; set; }

        /// <summary>Time of the event.</summary>
        public DateTimeOffset Time { get; set; }
    }

    /// <summary>
    /// A collection of events.
    /// </summary>
    public class EventCollection : ModelCollection<EventInfo>
    {
    }

    /// <summary>
    /// Time range of the events to return.
    /// </summary>
    public class EventQuery
    {
        /// <summary>Start of the range.</summary>
        public DateTimeOffset DateTimeFrom { get; set; }

        /// <summary>End of the range.</summary>
        public DateTimeOffset DateTimeTo { get; set; }
    }
}
