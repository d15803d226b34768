/*
 * Exposes host-level appliance settings (log level, network, time zone and service host settings)
 * plus the outcome of log collection tasks. Reads go to the platform's log service or appliance
 * management service, and the resulting DTOs are converted to REST models through the update
 * manager component's models mapper. Writes go the other way, mapping REST models to DTOs first.
 * Log collection results are looked up as tasks held by that same component. Private helpers build
 * names for download directories and log archives, and clear old download directories that carry
 * the same name prefix.
 */
using NLog;
using LanroLia.Common;
using LanroLia.Common.Appliance;
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.Log;
using LanroLia.Common.Services;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Utils;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Authentication;
using ILogger = NLog.ILogger;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Stub
{
    internal sealed class ServiceHostService : DataServiceBase, IServiceHostService
    {
        private readonly string _wwwRootPath;
        private readonly ILogService _logService;
        private readonly IPlatformApplianceManagementService _managementService;
        private readonly UpdateManagerManagementComponent _updateManagerAdapter;
        private const string _downloadDestinationDirNamePrefix = "dwnld";
        private IModelsMapper Mapper => _updateManagerAdapter.ModelsMapper;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public ServiceHostService(IPlatform platform, IServiceProvider webServices, UpdateManagerManagementComponent adapter)
        {
            _updateManagerAdapter = adapter;
            _logService = platform.Services.GetService<ILogService>();
            _managementService = platform.Services.GetService<IPlatformApplianceManagementService>();

            // The wwwroot path comes from the folder holding the running assembly. CodeBase is a
            // URI, so it is parsed and its AbsolutePath is used before taking the directory name.
            _wwwRootPath = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath), "wwwroot");
        }

        public LogSettings GetLogSettings()
        {
            // Only LogLevel is copied from the log service's settings; other fields of the
            // returned model keep their defaults.
            return new LogSettings
            {
                LogLevel = _logService.GetLogSettings().LogLevel
            };
        }

        public bool SetLogSettings(LogSettings logSettings)
        {
            // Mapping happens outside the try block, so a mapping failure propagates. Only a
            // failure inside the log service is logged and reported as false.
            var dtoLogSettings = Mapper.Map<DtoLogSettings>(logSettings);
            try
            {
                
                _logService.SetLogSettings(dtoLogSettings);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "SetLogSettings failed.");
                return false;
            }
        }
        public CollectLogsResult GetCollectLogsTaskResult(string taskId)
        {
            var task = _updateManagerAdapter.GetTask(taskId);

            // An unknown task id yields null rather than an exception.
            if (task == null)
            {
                return null;
            }

            var errorMessage = "Task result is null.";
            var taskResult = task.Result;

            if (taskResult != null)
            {
                // Status code 0 counts as success. A successful value may be a DtoSaveZipLogs,
                // which is mapped, or an already mapped CollectLogsResult, which is returned as
                // is. Any other value, a non-zero status or a missing result ends in
                // InvalidOperationException with the matching message.
                if (taskResult.StatusCode == 0)
                {
                    if (taskResult.Value is DtoSaveZipLogs model)
                    {
                        return Mapper.Map<CollectLogsResult>(model);
                    }

                    if (taskResult.Value is CollectLogsResult result)
                    {
                        return result;
                    }

                    errorMessage = $"Incorrect task result type. Expected: {typeof(DtoSaveZipLogs)}, " +
                        $"but actual: {task.Result.Value?.GetType().ToString() ?? "null"}";
                }
                else
                {
                    errorMessage = task.Result.ErrorMessage;
                }
            }

            throw new InvalidOperationException(errorMessage);
        }

        public HostNetworkSettings GetNetworkSettings()
        {
            var model = _managementService.CurrentNetworkSettings;

            return Mapper.Map<HostNetworkSettings>(model);
        }

        public bool ChangeNetworkSettings(HostNetworkSettings newSettings)
        {
            var dtoNetworkSettings = Mapper.Map<DtoNetworkSettings>(newSettings);
            _managementService.ChangeNetworkSettings(dtoNetworkSettings);

            // The management service call returns nothing here, so true only means it returned
            // without throwing.
            return true;
        }

        public HostTimeZoneSettings GetTimeZoneSettings()
        {
            var timeZoneSettingsModel = Mapper.Map<HostTimeZoneSettings>(_managementService.CurrentTimeZoneSettings);
            // LocalTimeNow is the current UTC time in Unix seconds, and the available time zone
            // ids are added alongside the mapped current settings.
            timeZoneSettingsModel.LocalTimeNow = DateTimeHelper.ToUnixTimeSeconds(DateTime.UtcNow);
            timeZoneSettingsModel.AvailableTimeZones = _managementService.GetAvailableTimeZoneIds();

            return timeZoneSettingsModel;
        }

        public bool ChangeTimeZoneSettings(HostTimeZoneSettings newSettings)
        {
            var dtoTimeZoneSettings = Mapper.Map<DtoTimeZoneSettings>(newSettings);
            return _managementService.ChangeTimeZoneSettings(dtoTimeZoneSettings);
        }

        public ServiceHostSettings GetServiceHostSettings()
        {
            var result = _managementService.GetServiceHostSettings();
            return Mapper.Map<ServiceHostSettings>(result);
        }

        private void DeleteExistingDownloadDirectory(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                // Only immediate subdirectories are examined, and each matching one is deleted
                // with all its contents.
                var dirs = Directory.EnumerateDirectories(dirPath).ToList();

                foreach (var dir in dirs)
                {
                    // Backslashes become forward slashes so the last segment is the folder name
                    // with either separator style. For example, a path ending in \logs\dwnldX
                    // yields dwnldX, which matches the prefix.
                    var folderName = dir.Replace("\\", "/").Split('/').Last();

                    if (folderName.StartsWith(_downloadDestinationDirNamePrefix))
                    {
                        _logger.Debug("Deleting existing directory " + dir.Replace("\\", "/"));
                        Directory.Delete(dir.Replace("\\", "/"), true);
                    }
                }
            }
        }

        private string GetDownloadDirName()
        {
            // The name is the prefix followed by the encrypted text of a fresh GUID under a random
            // 16-character key. The prefix keeps the name matchable by
            // DeleteExistingDownloadDirectory.
            var downloadDirName = _downloadDestinationDirNamePrefix +
                           CryptoHelper.EncryptString(Guid.NewGuid().ToString(), CryptoHelper.RandomString(16), _downloadDestinationDirNamePrefix);

            // Each '/' becomes '1' so the name cannot split into nested directories.
            return downloadDirName.Replace('/', '1');
        }

        private string GetArchiveFileName()
        {
            var currentDate = DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss", System.Globalization.CultureInfo.InvariantCulture);

            // Spaces are stripped from the host name, and a missing settings object or host name
            // drops out of the concatenation as empty. For example, host "Edge Node" gives
            // logs_EdgeNode_ followed by the local time as day_month_year_hour_minute_second,
            // while no host name gives logs__ followed by the time.
            return "logs_" + _managementService.CurrentNetworkSettings?.HostName?.Replace(" ", string.Empty) + "_" + currentDate;
        }
    }
}
