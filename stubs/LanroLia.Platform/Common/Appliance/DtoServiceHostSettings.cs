// Stand-in for the vendor platform: description of the service host.
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>Description of the machine hosting the platform.</summary>
    public class DtoServiceHostSettings : DtoBase
    {
        public string HostName { get; set; }
        public string ProductVersion { get; set; }
        public string OsDescription { get; set; }
        public string TimeZoneId { get; set; }
    }
}
