// Stand-in for the vendor platform: network settings of the appliance.
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>Network settings of the appliance.</summary>
    public class DtoNetworkSettings : DtoBase
    {
        public string HostName { get; set; }
        public bool EnableDhcp { get; set; }
        public string IpAddress { get; set; }
    }
}
