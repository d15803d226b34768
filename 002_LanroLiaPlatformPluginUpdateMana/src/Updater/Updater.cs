/*
 * Tracks configured origins and their package versions, and drives package installs through a host
 * component built on a bash shell. Initialize must run first: it builds the host component from
 * all origins' repositories and fills each origin's SelectedPackagesWithVersion by parsing host
 * output. CheckPackages refreshes that host data and reloads versions; UpdatePackages installs
 * requested packages whose configured available version is newer, runs post-update scripts and
 * reports progress through a shared object read by GetProgress. UpdateYourself installs the
 * updater's own origin through the scheduler. Two locks split the work: _syncObj guards config
 * origins, _progressLock guards progress.
 */
using System;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.Platform.Plugin.Utils;
using LanroLia.Utils.Linux;
using System.Collections.Generic;
using NLog;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater;

internal class Updater
{
    private static ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Same object the caller built and keeps; UpdateVersions changes its origins in place, so the
    /// caller's reference sees the new version lists too.
    /// </summary>
    private readonly ConfigParamsDetails _configParamsDetails;
    /// <summary>
    /// Single progress record for UpdatePackages; it starts at 0 percent with state Complete until
    /// the first update begins.
    /// </summary>
    private readonly DtoUpdateProgress _progress;
    private readonly object _progressLock = new();
    private readonly object _syncObj = new();
    private IHostComponent _hostComponent;
    private PackageParser _packageParser;

    /// <summary>
    ///     Packages and repositories settings
    ///     Repositories are the additional repositories to update (packages list files)
    ///     SelectedPackages are the packages to be updated
    /// </summary>
    public List<OriginPackage> OriginPackages
    {
        get
        {
            lock (_syncObj)
            {
                // Returns a new list on each call, but its OriginPackage items are the shared
                // config objects; null when the config or its Origins is null.
                return _configParamsDetails?.Origins?.ToList();
            }
        }
    }

    public Updater(ConfigParamsDetails configParamsDetails)
    {
        _configParamsDetails = configParamsDetails;
        _progress = new DtoUpdateProgress
        {
            PercentComplete = 0,
            State = DtoProgressState.Complete
        };
    }

    /// <summary>
    /// Order matters: LoadPackageInfo uses both _hostComponent and _packageParser, so they are
    /// created first. Origins with null Repositories are skipped when flattening, e.g. origins with
    /// [a,b], null and [c] give [a,b,c].
    /// </summary>
    public void Initialize(IBashShell bashShell)
    {
        _logger.Info("UpdateManager initialization is started.");

        _hostComponent = new HostComponent(bashShell, _configParamsDetails?.Origins?.Where(o => o.Repositories != null).SelectMany(o => o.Repositories).ToList());
        _packageParser = new PackageParser();
        LoadPackageInfo();

        _logger.Info("UpdateManager is initialized.");
    }

    /// <summary>
    /// Maps each configured origin through UpdateHelper.GetDtoOriginPackage in config order, using
    /// versions from the last load; no host query is made here.
    /// </summary>
    public DtoPackagesInfo GetPackages()
    {
        _logger.Info("GetPackages is called.");

        var dtoPackagesInfo = new DtoPackagesInfo
        {
            Origins = new List<DtoOriginPackage>()
        };

        foreach (var originPackage in OriginPackages)
        {
            dtoPackagesInfo.Origins.Add(UpdateHelper.GetDtoOriginPackage(originPackage));
        }

        return dtoPackagesInfo;
    }

    /// <summary>
    /// Queries the host again before rebuilding version lists, so the result reflects current
    /// repository data rather than the data read at Initialize.
    /// </summary>
    public List<OriginPackage> CheckPackages()
    {
        try
        {
            _logger.Info("CheckPackages is called.");
            
            _hostComponent.UpdatePackageInfo();
            LoadPackageInfo();

            _logger.Info("CheckPackages is completed.");

            var result = OriginPackages;

            _logger.Debug($"Origins: {JsonSerializeHelper.FriendlySerialize(result)}");

            return result;
        }
        catch (BashExecuteCommandException ex)
        {
            // Bash command failures are rethrown unchanged, so the caller sees the shell error
            // itself.
            _logger.Error(ex.Message);
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure is logged in detail; the caller gets a fixed
            // CHECK_PACKAGES_ERROR_MSG exception without the original attached.
            _logger.Error(ex.Message);
            throw new Exception(ErrorMessages.CHECK_PACKAGES_ERROR_MSG);
        }
    }

    /// <summary>
    /// Per-item failures do not throw: package and post-script errors are collected into one
    /// message, and anything else becomes a failed result. Progress starts at 5, grows by a share
    /// of 90 per finished step, and is forced to 100 in the finally block.
    /// </summary>
    public DtoOperationResult UpdatePackages(DtoUpdatePackagesSettings settings)
    {
        string overallErrorMessage = string.Empty;

        try
        {
            // Set start state for package installation
            lock (_progressLock)
            {
                // 5 at the start plus at most 90 from the steps keeps the value at or below 95
                // until the finally block sets 100.
                _progress.PercentComplete = 5;
                _progress.State = DtoProgressState.InProgress;
            }

            _logger.Info("UpdatePackages is called.");

            // Process all selected origins and packages
            var originsWithPackages = settings.Origins.Count;
            double progressForOrigins = 0;
            if (originsWithPackages != 0)
            {
                // Integer division happens before the assignment to double: 4 origins give 90 / 4
                // = 22 each, not 22.5.
                progressForOrigins = 90 / originsWithPackages;
            }
            else
            {
                // With no origins this value goes unused, because the loop below has nothing to
                // run.
                progressForOrigins = 90;
            }

            foreach (var originPackage in settings.Origins)
            {
                _logger.Info($"Origin '{originPackage.Id}' is being processed.");

                // Settings give only ids and package names; the configured origin supplies the
                // post script and the versions actually installed. An unknown id leaves this null,
                // so each of its packages fails below.
                var configuredOrigin = OriginPackages?.FirstOrDefault(o => o.Id == originPackage.Id);
                var postUpdateScript = configuredOrigin?.PostUpdateScript;

                // Each package is one step and a non-empty post script is one more; e.g. 2 origins
                // (45 each) with 2 packages and a script give 45 / 3 = 15 per step.
                var completeStepsCount = originPackage.Packages.Count() + (string.IsNullOrEmpty(postUpdateScript) ? 0 : 1);
                double progressForPackage = 0;
                if (completeStepsCount != 0)
                {
                    progressForPackage = progressForOrigins / completeStepsCount;
                }
                else
                {
                    progressForPackage = progressForOrigins;
                }

                foreach (var package in originPackage.Packages)
                {
                    try
                    {
                        // Version data comes from the configured origin, not the request; a
                        // package absent from the origin's parsed SelectedPackagesWithVersion is
                        // rejected here.
                        var configuredPackage = configuredOrigin?.SelectedPackagesWithVersion?.FirstOrDefault(p => p.PackageName == package.PackageName);
                        if (configuredPackage == null)
                        {
                            throw new Exception($"Package '{package.PackageName}' is not configured for origin '{originPackage.Id}'.");
                        }

                        // Installs only when both strings convert to non-null versions and
                        // available compares greater; otherwise the package is treated as up to
                        // date and skipped.
                        var configuredAvailableVersion = configuredPackage.AvailableVersion.ToVersion();
                        var configuredInstalledVersion = configuredPackage.InstalledVersion.ToVersion();

                        if (configuredAvailableVersion != null && configuredInstalledVersion != null && configuredAvailableVersion > configuredInstalledVersion)
                        {
                            _logger.Info($"Update package {configuredPackage.PackageName} to version {configuredPackage.AvailableVersion}");
                            // Passes the configured available version, so the install targets the
                            // version last read from the host, not a value from the request.
                            _hostComponent.InstallPackage(configuredPackage.PackageName, configuredPackage.AvailableVersion);
                        }
                        else
                        {
                            _logger.Info($"Package {package.PackageName}@{package.InstalledVersion} is already up to date.{Environment.NewLine}Skip installing version {package.PackageName}@{package.AvailableVersion}");
                        }
                        lock (_progressLock)
                        {
                            // Reached only when no exception was thrown, so a failed package adds
                            // no progress while a skipped one still adds its share. The cast drops
                            // fractions, e.g. 22.5 adds 22.
                            _progress.PercentComplete += (int)progressForPackage;
                        }
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = $"Failed to update '{package.PackageName}' to version '{package.AvailableVersion}': '{ex.Message}'";
                        _logger.Error(errorMessage);
                        // The trailing space separates collected messages; TrimEnd when building
                        // the result removes the last one.
                        overallErrorMessage += $"Failed to update '{package.PackageName}' to version '{package.AvailableVersion}'. ";
                    }
                }
                // Execute Post script
                if (!string.IsNullOrWhiteSpace(postUpdateScript))
                {
                    try
                    {
                        _logger.Info($"Execution of post script {postUpdateScript}");
                        // Runs once per origin after all its packages, even if some of them
                        // failed.
                        _hostComponent.ExecuteScript(postUpdateScript);
                        _logger.Info("Post script execution successfully");
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = $"Post script '{postUpdateScript}' execution failed: '{ex.Message}'";
                        _logger.Error(errorMessage);
                        overallErrorMessage += $"Post script '{postUpdateScript}' execution failed. ";
                    }
                    lock (_progressLock)
                    {
                        // The post script's share is added whether the script succeeded or failed.
                        _progress.PercentComplete += (int)progressForPackage;
                    }
                }
            }

            if (string.IsNullOrEmpty(overallErrorMessage))
            {
                _logger.Info("Update Origins info after installing new packages");
                // Only a fully successful run refreshes versions; if this refresh throws, the
                // outer catch turns it into a failed result even though every install succeeded.
                CheckPackages();
            }

            // Success exactly when no error text was collected; the message is empty on success.
            var operationResult = new DtoOperationResult(string.IsNullOrEmpty(overallErrorMessage), string.IsNullOrEmpty(overallErrorMessage) ? string.Empty : overallErrorMessage.TrimEnd());
            _logger.Info($"UpdatePackages is completed. Result: {JsonSerializeHelper.FriendlySerialize(operationResult)}");

            return operationResult;
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message);
            // Any error outside the per-item catches becomes a failed result carrying its message
            // instead of propagating.
            return new DtoOperationResult(false, ex.Message);
        }
        finally
        {
            // Set end state for package installation
            lock (_progressLock)
            {
                // Runs on every exit path, so progress ends at 100 and Complete even after a
                // failure or an early exception.
                _progress.PercentComplete = 100;
                _progress.State = DtoProgressState.Complete;
            }
        }
    }

    /// <summary>
    /// Finds the origin whose Id equals UpdaterOriginId and, when UpdateHelper reports a new
    /// version, schedules an install of each of its packages. serviceWillBeRestarted becomes true
    /// only when a new version existed and every package step succeeded; all errors come back as a
    /// failed result rather than an exception.
    /// </summary>
    public DtoOperationResult UpdateYourself(out bool serviceWillBeRestarted)
    {
        _logger.Info("UpdateYourself is called.");

        string overallErrorMessage = string.Empty;
        serviceWillBeRestarted = false;

        try
        {
            _logger.Info("UpdateYourself is called.");

            _logger.Info("Check if a new version is available for Updater");
            string updaterOriginId;
            lock (_syncObj)
            {
                updaterOriginId = _configParamsDetails.UpdaterOriginId;
            }
            var updaterPackage = OriginPackages.FirstOrDefault(package => package.Id == updaterOriginId);
            if (updaterPackage == null)
            {
                // A missing updater origin is reported through the outer catch as a failed result.
                throw new Exception($"Updater package with Id '{updaterOriginId}' was not found.");
            }
            _logger.Debug($"Updater's OriginPackage: {JsonSerializeHelper.FriendlySerialize(updaterPackage)}");

            if (UpdateHelper.NewVersionIsAvailable(updaterPackage))
            {
                // Used only for the log line: it picks the first package whose version strings
                // differ, and may be null.
                var package = updaterPackage.SelectedPackagesWithVersion.FirstOrDefault(package => package.AvailableVersion != package.InstalledVersion);
                _logger.Info($"New package {package?.PackageName}@{package?.AvailableVersion} is available.");

                var dtoOriginPackage = UpdateHelper.GetDtoOriginPackage(updaterPackage);
                foreach (var dtoPackage in dtoOriginPackage.Packages)
                {
                    try
                    {
                        _logger.Info($"Update package {dtoPackage.PackageName} to version {dtoPackage.AvailableVersion}");
                        // Installs by package name only through the scheduler, while
                        // UpdatePackages passes an exact version.
                        _hostComponent.InstallPackageByScheduler(dtoPackage.PackageName);

                        if (!string.IsNullOrEmpty(dtoOriginPackage.PostUpdateScript))
                        {
                            // Inside the package loop, so an origin with three packages runs its
                            // post script three times; a failed install skips the script for that
                            // package.
                            _hostComponent.ExecuteScript(dtoOriginPackage.PostUpdateScript);
                        }
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = $"Failed to update '{dtoPackage.PackageName}' to version '{dtoPackage.AvailableVersion}': '{ex.Message}'";
                        _logger.Error(errorMessage);
                        overallErrorMessage += $"Failed to update '{dtoPackage.PackageName}' to version '{dtoPackage.AvailableVersion}'.";
                    }
                }
                if (string.IsNullOrEmpty(overallErrorMessage))
                {
                    serviceWillBeRestarted = true;
                }
            }
            else
            {
                _logger.Info("Updater does not need to be updated, you have the latest version");
            }

            var operationResult = new DtoOperationResult(string.IsNullOrEmpty(overallErrorMessage), string.IsNullOrEmpty(overallErrorMessage) ? string.Empty : overallErrorMessage);
            _logger.Info($"UpdateYourself is completed. Result: {JsonSerializeHelper.FriendlySerialize(operationResult)}");

            return operationResult;
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message);
            return new DtoOperationResult(false, ex.Message);
        }
    }

    public void Reboot()
    {
        _logger.Info("Reboot is called.");

        // Passes straight to the host component; no lock is taken here.
        _hostComponent.Reboot();
    }

    public void RestartService(string serviceName)
    {
        _logger.Info($"{nameof(RestartService)} is called.{Environment.NewLine}Restarting service: {serviceName}...");

        _hostComponent.RestartService(serviceName);
    }

    public DtoUpdateProgress GetProgress()
    {
        _logger.Info("GetProgress is called.");

        lock (_progressLock)
        {
            // Read under _progressLock so PercentComplete and State are taken together; the caller
            // gets Clone's result rather than the _progress field.
            return (DtoUpdateProgress)_progress.Clone();
        }
    }

    /// <summary>
    /// Gathers every origin's SelectedPackages (duplicates kept), asks the host for package info
    /// once, and lets the parser pick versions for those names before UpdateVersions stores them
    /// per origin. Every origin needs a non-null SelectedPackages list, since SelectMany fails on
    /// null.
    /// </summary>
    private void LoadPackageInfo()
    {
        var packages = OriginPackages.SelectMany(x => x.SelectedPackages).ToList();
        var availableVersionsOutput = _hostComponent.GetPackageInfo();
        var versions = _packageParser.ConvertToListPackageVersion(availableVersionsOutput, packages);
        _logger.Info($"versions: {JsonSerializeHelper.FriendlySerialize(versions)}");
        UpdateVersions(versions);
    }

    /// <summary>
    /// Matches by exact package name and the first match wins when versions holds duplicates. A
    /// package selected by two origins gets the same PackageVersions object in both.
    /// </summary>
    private void UpdateVersions(List<PackageVersions> versions)
    {
        lock (_syncObj)
        {
            foreach (var originPackage in _configParamsDetails.Origins)
            {
                // The list is rebuilt on every load and set once it is full, so readers outside the
                // lock see the old list or the new one; selected packages missing from the parser
                // output are left out, not added with empty versions.
                var packagesWithVersion = new List<PackageVersions>();
                foreach (var packageName in originPackage.SelectedPackages)
                {
                    var packageVersion = versions.FirstOrDefault(x => x.PackageName == packageName);
                    if (packageVersion != null)
                    {
                        packagesWithVersion.Add(packageVersion);
                    }
                }
                originPackage.SelectedPackagesWithVersion = packagesWithVersion;
            }
        }
    }

    private static bool NewVersionIsAvailable(DtoPackageVersions packageVersion)
    {
        var availableVersion = packageVersion.AvailableVersion.ToVersion();
        var installedVersion = packageVersion.InstalledVersion.ToVersion();

        return availableVersion != null && installedVersion != null && availableVersion > installedVersion;
    }
}
