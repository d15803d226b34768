// Stand-in for the vendor platform: log settings service contract.
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Common.Services
{
    /// <summary>Reads and changes the platform's minimum log level.</summary>
    public interface ILogService
    {
        DtoLogSettings GetLogSettings();
        void SetLogSettings(DtoLogSettings settings);
    }
}
