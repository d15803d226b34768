// Stand-in for the vendor platform: appliance management that keeps settings in memory.
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Security;

namespace LanroLia.Common.Appliance
{
    /// <summary>
    /// Appliance management stand-in: settings are seeded from this machine and kept in memory;
    /// the host operating system is never reconfigured.
    /// </summary>
    public class PlatformApplianceManagementService : IPlatformApplianceManagementService
    {
        private readonly object _sync = new object();
        private DtoNetworkSettings _network;
        private DtoTimeZoneSettings _timeZone;

        public PlatformApplianceManagementService()
        {
            _network = new DtoNetworkSettings
            {
                HostName = GetHostName(),
                EnableDhcp = false,
                IpAddress = OpenSSLHelper.IPAddress.ToString()
            };
            _timeZone = new DtoTimeZoneSettings { TimeZoneId = TimeZoneInfo.Local.Id };
        }

        /// <summary>A copy of the current network settings.</summary>
        public DtoNetworkSettings CurrentNetworkSettings
        {
            get
            {
                lock (_sync)
                {
                    return (DtoNetworkSettings)_network.Clone();
                }
            }
        }

        /// <summary>Stores a copy of <paramref name="settings"/>.</summary>
        public void ChangeNetworkSettings(DtoNetworkSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings);
            lock (_sync)
            {
                _network = (DtoNetworkSettings)settings.Clone();
            }
        }

        /// <summary>A copy of the current time zone settings.</summary>
        public DtoTimeZoneSettings CurrentTimeZoneSettings
        {
            get
            {
                lock (_sync)
                {
                    return (DtoTimeZoneSettings)_timeZone.Clone();
                }
            }
        }

        /// <summary>Stores the zone when it is known to this machine; returns false otherwise.</summary>
        public bool ChangeTimeZoneSettings(DtoTimeZoneSettings settings)
        {
            if (settings == null || string.IsNullOrWhiteSpace(settings.TimeZoneId))
            {
                return false;
            }
            if (!GetAvailableTimeZoneIds().Contains(settings.TimeZoneId))
            {
                return false;
            }
            lock (_sync)
            {
                _timeZone = new DtoTimeZoneSettings { TimeZoneId = settings.TimeZoneId };
            }
            return true;
        }

        /// <summary>Ids of the time zones known to this machine.</summary>
        public IList<string> GetAvailableTimeZoneIds()
        {
            return TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id).ToList();
        }

        /// <summary>Describes this host from the current settings.</summary>
        public DtoServiceHostSettings GetServiceHostSettings()
        {
            lock (_sync)
            {
                return new DtoServiceHostSettings
                {
                    HostName = _network.HostName,
                    ProductVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown",
                    OsDescription = RuntimeInformation.OSDescription,
                    TimeZoneId = _timeZone.TimeZoneId
                };
            }
        }

        private static string GetHostName()
        {
            try
            {
                var name = Dns.GetHostName();
                return string.IsNullOrEmpty(name) ? Environment.MachineName : name;
            }
            catch (Exception)
            {
                return Environment.MachineName;
            }
        }
    }
}
