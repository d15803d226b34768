// Stand-in for the vendor platform: time zone settings of the appliance.
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>Time zone settings of the appliance.</summary>
    public class DtoTimeZoneSettings : DtoBase
    {
        public string TimeZoneId { get; set; }
    }
}
