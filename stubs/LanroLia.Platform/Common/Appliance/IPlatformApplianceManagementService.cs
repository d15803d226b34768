// Stand-in for the vendor platform: appliance (host OS) management contract.
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Common.Appliance
{
    /// <summary>Reads and changes the appliance's network and time zone settings.</summary>
    public interface IPlatformApplianceManagementService
    {
        DtoNetworkSettings CurrentNetworkSettings { get; }
        void ChangeNetworkSettings(DtoNetworkSettings settings);
        DtoTimeZoneSettings CurrentTimeZoneSettings { get; }
        bool ChangeTimeZoneSettings(DtoTimeZoneSettings settings);
        IList<string> GetAvailableTimeZoneIds();
        DtoServiceHostSettings GetServiceHostSettings();
    }
}
