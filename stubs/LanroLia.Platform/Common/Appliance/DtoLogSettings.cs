// Stand-in for the vendor platform: log settings of the platform.
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>Log settings of the platform (minimum level name, e.g. "Info").</summary>
    public class DtoLogSettings : DtoBase
    {
        public string LogLevel { get; set; }
    }
}
