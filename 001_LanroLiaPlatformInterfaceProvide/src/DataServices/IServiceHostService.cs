/*
 * Declares a data-service contract, built on IDataService, for reading and changing host log,
 * network and time-zone settings, reading host settings, and fetching a log-collection result by
 * task id.
 */
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    public interface IServiceHostService: IDataService
    {
        LogSettings GetLogSettings();
        /// <summary>
        /// Each setter takes a whole settings model and returns only a bool, so callers get no
        /// error detail through this contract.
        /// </summary>
        bool SetLogSettings(LogSettings logSettings);
        CollectLogsResult GetCollectLogsTaskResult(string taskId);
        HostNetworkSettings GetNetworkSettings();
        bool ChangeNetworkSettings(HostNetworkSettings newSettings);
        HostTimeZoneSettings GetTimeZoneSettings();
        bool ChangeTimeZoneSettings(HostTimeZoneSettings newSettings);
        ServiceHostSettings GetServiceHostSettings();
    }
}
