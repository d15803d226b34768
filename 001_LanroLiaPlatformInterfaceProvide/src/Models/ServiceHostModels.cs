using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Models
{
    /// <summary>
    /// Log settings of the host.
    /// </summary>
    public class LogSettings
    {
        /// <summary>Minimum log level.</summary>
        public string LogLevel { get; set; }
    }

    /// <summary>
    /// Network settings of the host.
    /// </summary>
    public class HostNetworkSettings
    {
        /// <summary>Host name.</summary>
        public string HostName { get; set; }

        /// <summary>Whether the address comes from DHCP.</summary>
        public bool EnableDhcp { get; set; }

        /// <summary>IP address of the host.</summary>
        public string IpAddress { get; set; }
    }

    /// <summary>
    /// Time zone settings of the host.
    /// </summary>
    public class HostTimeZoneSettings
    {
        /// <summary>Time zone id.</summary>
        public string TimeZoneId { get; set; }

        /// <summary>Time now, in Unix seconds.</summary>
        public long LocalTimeNow { get; set; }

        /// <summary>Time zones that can be set.</summary>
        public IList<string> AvailableTimeZones { get; set; }
    }

    /// <summary>
    /// Settings of the service host.
    /// </summary>
    public class ServiceHostSettings
    {
        /// <summary>Host name.</summary>
        public string HostName { get; set; }

        /// <summary>Product version.</summary>
        public string ProductVersion { get; set; }

        /// <summary>Operating system.</summary>
        public string OsDescription { get; set; }

        /// <summary>Time zone id.</summary>
        public string TimeZoneId { get; set; }
    }

    /// <summary>
    /// Collected logs archive.
    /// </summary>
    public class CollectLogsResult
    {
        /// <summary>Archive file name.</summary>
        public string FileName { get; set; }

        /// <summary>Archive file path.</summary>
        public string FilePath { get; set; }
    }
}
