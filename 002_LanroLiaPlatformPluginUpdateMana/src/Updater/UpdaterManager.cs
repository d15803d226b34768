/*
 * Process-wide singleton that loads the update configuration from files beside the service, builds
 * one Updater over it and forwards calls to it. Initialize must run before any other member, since
 * they all use _updater. Calls that touch packages are serialized by one static lock, while
 * progress, reboot and service restart calls go straight through, so progress can be polled during
 * an update.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.Utils;
using LanroLia.Common;
using LanroLia.Platform.Plugin.Utils;
using LanroLia.Common.DTO;
using LanroLia.Common.Security;
using DtoOperationResult = LanroLia.Common.DTO.DtoOperationResult;
using NLog;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater;

public class UpdaterManager : Singleton<UpdaterManager>, IUpdaterManager
{
    private NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Same object handed to the Updater, so the version lists it rebuilds are visible here too.
    /// </summary>
    private ConfigParamsDetails _configDetails;
    private readonly JsonSerializerOptions _jsonSerializationOptions = new()
    {
        PropertyNameCaseInsensitive = true
    };

    /// <summary>
    /// Configuration key for the certificate directory, combined with the service directory; an
    /// absent key yields an empty segment.
    /// </summary>
    private const string _updateConfigCertificatePath = "PlatformAuthenticatorConfig:CertificatesDirectoryPath"; 
    private string _certificateFile = "miverel_update_manager.pfx";

    private Updater _updater;

    /// <summary>
    /// Bash timeout config key; the 120-second fallback below applies when the key is absent.
    /// </summary>
    private const string _bashTimeoutSecConfigParam = "TimeoutsInSec:bash";
    private const int _bashTimeoutSecDefaultValue = 120;

    private UpdaterManager()
    {
    }

    public void Initialize(IPlatform platform)
    {
        // BaseDirectory typically ends with a separator, so GetDirectoryName returns the service
        // directory itself, e.g. /srv/app/ gives /srv/app.
        var serviceDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
        var configParam = GetConfigs(serviceDirectory);
        // The second file lives in a folder named by ProductId, e.g. ProductId p and ConfigId c
        // read p/c.json under the service directory.
        _configDetails = GetConfigDetails(serviceDirectory, configParam.ProductId, configParam.ConfigId);

        _updater = new Updater(_configDetails);

        _logger.Info($"Config on start: {JsonSerializeHelper.FriendlySerialize(_configDetails)}");

        // Updater.Initialize queries the host through this shell, so a failing shell command stops
        // initialization before the certificate check.
        _updater.Initialize(new BashShell(GetBashTimeoutSec(platform)));
        
        ValidateCertificate(platform);

        _logger.Info("UpdaterManager intialization is completed.");
    }

    public DtoPackagesInfo GetPackages()
    {
        return _updater.GetPackages();
    }

    public List<OriginPackage> GetOriginPackages()
    {
        return _updater.OriginPackages;
    }

    public List<OriginPackage> CheckPackages()
    {
        // Static lock: check, update and self-update never overlap, since each drives the host
        // component.
        lock (_aptSyncObject)
        {
            return _updater.CheckPackages();
        }
    }

    public ConfigParamsDetails GetConfigDetails()
    {
        return _configDetails;
    }

    public DtoOperationResult UpdatePackages(DtoUpdatePackagesSettings settings)
    {
        lock (_aptSyncObject)
        {
            return _updater.UpdatePackages(settings);
        }
    }

    public DtoOperationResult UpdateYourself(out bool serviceWillBeRestarted)
    {
        lock (_aptSyncObject)
        {
            return _updater.UpdateYourself(out serviceWillBeRestarted);
        }
    }

    public void Reboot()
    {
        _updater.Reboot();
    }

    public void RestartService(string serviceName)
    {
        _updater.RestartService(serviceName);
    }

    public DtoUpdateProgress GetProgress()
    {
        // Not locked here, so callers can poll while UpdatePackages holds _aptSyncObject.
        return _updater.GetProgress();
    }

    private void ValidateCertificate(IPlatform platform)
    {
        // Service directory, then the configured certificate directory (Path.Combine skips it when
        // empty), then the fixed file name.
        string certificatePath = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), platform.Parameters.AppConfig.GetValue(_updateConfigCertificatePath, ""), _certificateFile);

        _logger.Info($"Validate certificate file: '{certificatePath}'");

        OpenSSLHelper.CheckFileCertificateOrGenerateNew(certificatePath, new SSLCertificateParameters
        {
            CommonName = "MiveRel Updater",
            StateOrProvinceName = "Massachusetts",
            CountryName = "US",
            EmailAddress = "noreply@miverel.example",
            OrganizationName = "MiveRel Software Inc",
            OrganizationalUnitName = "MiveRel Software Inc"
        }, OpenSSLHelper.IPAddress, string.Empty);

        _logger.Info($"Certificate '{certificatePath}' was successfully validated.");
    }
    
    private int GetBashTimeoutSec(IPlatform platform)
    {
        return platform.Parameters.AppConfig.GetValue<int>(_bashTimeoutSecConfigParam, _bashTimeoutSecDefaultValue);
    }

    private ConfigParams GetConfigs(string currentDirectory)
    {
        // Property names match case-insensitively through _jsonSerializationOptions; a missing
        // file throws from File.ReadAllText.
        return JsonSerializer.Deserialize<ConfigParams>(File.ReadAllText(Path.Combine(currentDirectory, "appsettings.json")), _jsonSerializationOptions);
    }

    private ConfigParamsDetails GetConfigDetails(string currentDirectory, string productId, string configId)
    {
        // Reads the file at the service directory, then productId, then configId with .json
        // appended.
        return JsonSerializer.Deserialize<ConfigParamsDetails>(File.ReadAllText(Path.Combine(currentDirectory, productId, configId + ".json")), _jsonSerializationOptions);
    }

    private static object _aptSyncObject = new();
}
