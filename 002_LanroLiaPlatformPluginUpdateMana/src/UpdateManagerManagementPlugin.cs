/*
 * A platform plugin that exposes package update commands and keeps one updater state that every
 * command reads or changes. Initialization creates the state, takes the updater manager singleton,
 * validates the config and starts an auto-updater, leaving the state Ready, or Failed on any
 * exception. CheckPackages and UpdatePackages move the state to Checking or Installing under a
 * lock and return at once; background tasks then do the work and set Ready or Failed when they
 * end. Each command handler sets Failed when it catches an exception, and clients follow progress
 * through GetState and GetProgress.
 */
using NLog;
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.ComponentModel.Plugin.Attributes;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.UpdateManager.DTO;
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Platform.Plugin.Utils;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Types;
using System;
using IPlatform = LanroLia.Common.IPlatform;
using ComponentInfo = LanroLia.Common.ComponentModel.ComponentInfo;
using DtoPackagesInfo = LanroLia.Platform.Plugin.UpdateManager.DTO.Packages.DtoPackagesInfo;
using DtoStateInfo = LanroLia.Platform.Plugin.UpdateManager.DTO.Packages.DtoStateInfo;
using DtoUpdateProgress = LanroLia.Platform.Plugin.UpdateManager.DTO.Packages.DtoUpdateProgress;
using DtoUpdatePackagesSettings = LanroLia.Platform.Plugin.UpdateManager.DTO.Packages.DtoUpdatePackagesSettings;

using LanroLia.Utils;
using LanroLia.Platform.Plugin.UpdateManager.Updater;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Platform.Plugin.UpdateManager
{
    public class UpdateManagerManagementPlugin : PlatformPlugin
    {
        /// <summary>
        /// Set in OnInitialize to the UpdaterManager singleton; every package operation in this
        /// class goes through it.
        /// </summary>
        private IUpdaterManager _updaterManager;
        /// <summary>
        /// Shared by command handler threads and background tasks; _commandLock guards only the
        /// check-then-set steps in CheckPackages and UpdatePackages, and other state writes happen
        /// outside it.
        /// </summary>
        private StateInfo _stateInfo;
        private readonly object _commandLock = new();

        public const string PluginUid = "4C4C727B-AAAA-2222-3333-EA0D2A321650";
        public const string PluginName = "UpdateManagerPlugin";
        public const string PluginDescription = "Update Manager plugin";
        private const string PluginLogger = "ManagementPlugin";
        /// <summary>
        /// These three keys are read from the platform's app configuration in RunAutoUpdater.
        /// </summary>
        private const string ConfigUrlKey = "configUrl";
        private const string KeepOldConfigsKey = "keepOldConfigs";
        private const string ConfigCheckPeriodKey = "configCheckPeriod";
        /// <summary>
        /// Passed to the AutoUpdater and cancelled in Dispose, so disposing the plugin signals the
        /// auto-updater to stop.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public UpdateManagerManagementPlugin()
            : base(new ComponentInfo(PluginUid, PluginName, PluginDescription))
        {
        }

        protected override bool OnInitialize(IPlatform platform)
        {
            try
            {
                // Created before the logger and manager, so the catch block below normally has a
                // state object to mark Failed.
                this._stateInfo = new StateInfo();
                this._stateInfo.UpdateState(UpdaterState.Initialization);

                // The logger is assigned only here, which is why the catch block uses Logger?. for
                // failures that happen earlier.
                this.Logger = LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger(PluginLogger);

                this.Logger.Info("Plugin initialization started");

                this._updaterManager = UpdaterManager.Instance;
                this._updaterManager.Initialize(platform);

                var configParamsDetails = this._updaterManager.GetConfigDetails();
                UpdateHelper.AddSourceFiles(configParamsDetails);

                this.RunAutoUpdater(platform, configParamsDetails, this._updaterManager);

                // Until this line the state stays Initialization, so GetPackages, CheckPackages
                // and UpdatePackages are refused by PluginIsNotReady.
                _stateInfo.UpdateState(UpdaterState.Ready);

                this.Logger.Info("Plugin initialization finished");

                return true;
            }
            catch (Exception exc)
            {
                // The exception is kept on the plugin and false is returned to report that
                // initialization failed.
                this.InitializationException = exc;
                this.Logger?.LogError(exc, "Plugin initialization failed.");
                _stateInfo.UpdateState(UpdaterState.Failed, $"Failed to initialize Management plugin: {exc.Message}");
            }

            return false;
        }

        /// <summary>
        /// Throws if the details or their Origins are null, if NotificationUrl is empty, or if any
        /// origin's CheckPeriod is not an integer: "12" passes and "12h" throws.
        /// </summary>
        private void ValidateConfig(ConfigParamsDetails configParamsDetails)
        {
            if (configParamsDetails?.Origins == null)
            {
                throw new System.IO.InvalidDataException("Invalid config settings, value cannon be null");
            }

            if (string.IsNullOrEmpty(configParamsDetails.NotificationUrl))
            {
                throw new ArgumentNullException(nameof(configParamsDetails.NotificationUrl));
            }

            foreach (var originPackage in configParamsDetails.Origins)
            {
                if (!int.TryParse(originPackage.CheckPeriod, out _))
                {
                    throw new Exception($"{originPackage}: '{originPackage.CheckPeriod}' can't be converted to integer");
                }
            }
        }

        private void RunAutoUpdater(IPlatform platform, ConfigParamsDetails configParamsDetails, IUpdaterManager updaterManager)
        {
            this.Logger.Info("Initialize AutoUpdater");

            // Must run before the origin loop below, whose int.Parse relies on every CheckPeriod
            // having passed validation.
            this.ValidateConfig(configParamsDetails);

            var configUrl = platform.Parameters.AppConfig.GetValue<string>(ConfigUrlKey);
            // GetValue returns the type's default when the key is missing, so an absent
            // keepOldConfigs reads as false and the URL check below applies.
            var useOldConfigs = platform.Parameters.AppConfig.GetValue<bool>(KeepOldConfigsKey);
            if (!useOldConfigs)
            {
                if (string.IsNullOrEmpty(configUrl) || !Uri.IsWellFormedUriString(configUrl, UriKind.Absolute))
                {
                    throw new ApplicationException("'configUrl' is not valid URL.");
                }
            }
            // Stays 0 when old configs are kept; otherwise a missing, zero or negative setting
            // becomes 24, so -5 gives 24 and 6 stays 6.
            var configCheckPeriod = 0;
            if (!useOldConfigs)
            {
                configCheckPeriod = platform.Parameters.AppConfig.GetValue<int>(ConfigCheckPeriodKey);
                configCheckPeriod = configCheckPeriod > 0 ? configCheckPeriod : 24;
            }
            var updaterServiceConfig = new UpdaterServiceConfig(configParamsDetails.ProductId, configParamsDetails.ConfigId, configParamsDetails.UpdaterOriginId, configParamsDetails.UpdaterServiceName, configUrl, useOldConfigs, configCheckPeriod);

            List<AutoUpdaterOrigin> autoUpdaterOrigins = new List<AutoUpdaterOrigin>();
            foreach (OriginPackage originPackage in configParamsDetails.Origins)
            {
                // Each config origin becomes one AutoUpdaterOrigin, in the same order, with its
                // CheckPeriod parsed as an integer.
                var updaterOrigin = new AutoUpdaterOrigin(originPackage.Id, originPackage.Name,
                    originPackage.CheckForUpdatesOnStartup, int.Parse(originPackage.CheckPeriod),
                    originPackage.AutoupdateEnabled, originPackage.PostUpdateScript);
                autoUpdaterOrigins.Add(updaterOrigin);
            }

            var autoUpdater = new AutoUpdater(updaterManager, updaterServiceConfig, autoUpdaterOrigins,
                configParamsDetails.NotificationUrl, this._cancellationTokenSource);
            autoUpdater.Run();
        }

        public override IEnumerable<string> GetSupportedCommandNames()
        {
            return Enumerable.Empty<string>();
        }

        protected override void Dispose(bool disposing)
        {
            this.Logger.Info("Dispose resources for UpdateManagerManagementPlugin");
            // Cancel runs before Dispose, so the auto-updater receives the signal before the token
            // source is released, and base.Dispose runs last.
            this._cancellationTokenSource.Cancel();
            this._cancellationTokenSource.Dispose();
            base.Dispose(disposing);
        }

        [PluginCommandHandler(UpdateManagerCommandNames.GetPackages)]
        public DtoOperationResult GetPackages(ICommandExecutionContext context)
        {
            Logger.Info("Run GetPackages command");

            try
            {
                // Refused during None, Initialization and Installing; allowed during Checking,
                // Ready and Failed.
                var checkPluginState = this.PluginIsNotReady();
                if (checkPluginState != null)
                {
                    return checkPluginState;
                }

                var packages = _updaterManager.GetPackages();

                Logger.Info($"GetPackages is succesfully retrieved:{JsonSerializeHelper.FriendlySerialize(packages)}");

                return DtoOperationResult.Complete(packages);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                // Even a failed read sets the shared state to Failed; PluginIsNotReady does not
                // refuse Failed, so later commands still run.
                _stateInfo.UpdateState(UpdaterState.Failed, $"Failed to get packages: {exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
                return DtoOperationResult.Failed(ErrorMessages.OPERATION_FAILED_ERR_MSG);
            }
        }

        [PluginCommandHandler(UpdateManagerCommandNames.CheckPackages)]
        public DtoOperationResult CheckPackages(ICommandExecutionContext context)
        {
            Logger.Info("Run CheckPackages command.");

            try
            {
                // The state is read and set under one lock, shared with UpdatePackages, so of two
                // requests arriving together only one starts background work.
                lock (_commandLock)
                {
                    // A second check request is answered with success, not an error, so the caller
                    // cannot tell it started nothing.
                    if (_stateInfo.UpdaterState == UpdaterState.Checking)
                    {
                        Logger.Warn("Check is already running. Returning complete status.");
                        return DtoOperationResult.Complete(null);
                    }
                    var checkPluginState = this.PluginIsNotReady();
                    if (checkPluginState != null)
                    {
                        return checkPluginState;
                    }

                    // Set inside the lock before the task starts, so a concurrent CheckPackages or
                    // UpdatePackages already sees Checking.
                    _stateInfo.UpdateState(UpdaterState.Checking);
                }

                // Runs in the background without being awaited; the command returns before the
                // check ends, and the outcome shows only in the state.
                Task.Run(() => this.CheckPackagesSeparateTask());

                return DtoOperationResult.Complete(null);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"Failed to check packages: {exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
                return DtoOperationResult.Failed(ErrorMessages.OPERATION_FAILED_ERR_MSG);
            }
        }

        [PluginCommandHandler(UpdateManagerCommandNames.GetState)]
        public DtoOperationResult GetState(ICommandExecutionContext context)
        {
            Logger.Info("Run GetState command");

            try
            {
                // Not gated by PluginIsNotReady, so the state can be read at any time, including
                // during Initialization and Installing.
                DtoStateInfo dtoState = _stateInfo.GetDto();
                Logger.Info($"State received:{JsonSerializeHelper.FriendlySerialize(dtoState)}");

                return DtoOperationResult.Complete(dtoState);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"Failed to get state: {exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
                return DtoOperationResult.Failed(ErrorMessages.OPERATION_FAILED_ERR_MSG);
            }
        }

        [PluginCommandHandler(UpdateManagerCommandNames.GetProgress)]
        public DtoOperationResult GetProgress(ICommandExecutionContext context)
        {
            Logger.Info("Run GetProgress command");

            try
            {
                // Also ungated, so progress can be polled while an install runs.
                var progress = _updaterManager.GetProgress();

                Logger.Info($"GetProgress is completed.{Environment.NewLine}Operation result:{JsonSerializeHelper.FriendlySerialize(progress)}");
                return DtoOperationResult.Complete(progress);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"Failed to get progress: {exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
                return DtoOperationResult.Failed(ErrorMessages.OPERATION_FAILED_ERR_MSG);
            }
        }

        [PluginCommandHandler(UpdateManagerCommandNames.UpdatePackages)]
        public DtoOperationResult UpdatePackages(DtoUpdatePackagesSettings settings, ICommandExecutionContext context)
        {
            Logger.Info("Run UpdatePackages command");

            try
            {
                lock (_commandLock)
                {
                    // A duplicate update request gets a success result and starts nothing.
                    if (_stateInfo.UpdaterState == UpdaterState.Installing)
                    {
                        Logger.Info("Update is already running. Returning complete status.");
                        return DtoOperationResult.Complete(null);
                    }
                    // Checking is refused too: a running check would set Ready when it ends, in the
                    // middle of the install.
                    var checkPluginState = this.PluginIsNotReady(UpdaterState.Checking);
                    if (checkPluginState != null)
                    {
                        return checkPluginState;
                    }

                    // Set under the lock before the background task starts, so a later
                    // CheckPackages is refused as Installing.
                    _stateInfo.UpdateState(UpdaterState.Installing);
                }

                // The single-argument call resolves to the private overload below, which does the
                // work off the command thread.
                Task.Run(() => { this.UpdatePackages(settings); });

                return DtoOperationResult.Complete(null);
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"{exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
                return DtoOperationResult.Failed(ErrorMessages.OPERATION_FAILED_ERR_MSG);
            }
        }

        /// <summary>
        /// Background body of UpdatePackages: sets Ready on success and may then reboot; any
        /// exception, including a failed result or a failing reboot, sets Failed with the message
        /// and the support-bundle hint.
        /// </summary>
        private void UpdatePackages(DtoUpdatePackagesSettings settings)
        {
            try
            {
                Logger.Info("UpdatePackages is running. Input parameters are:" + Environment.NewLine + JsonSerializeHelper.FriendlySerialize(settings));

                var result = _updaterManager.UpdatePackages(settings);

                Logger.Info("UpdatePackages has been completed:" + Environment.NewLine + JsonSerializeHelper.FriendlySerialize(result));

                // An unsuccessful result is turned into an exception so it reaches the catch below
                // and the state becomes Failed with its message.
                if (!result.IsSuccess())
                {
                    throw new Exception(result.Message);
                }

                // Set before the reboot, so the state is already Ready when the reboot is
                // requested.
                _stateInfo.UpdateState(UpdaterState.Ready);

                // The reboot needs both the caller's setting and the static reboot-required check.
                if (settings.PerformRebootIfRequired && StateInfo.IsRebootRequired())
                {
                    this.Logger.Info("Rebooting the system after installation...");
                    _updaterManager.Reboot();
                }
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"{exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
            }

        }

        /// <summary>
        /// Background body of CheckPackages: refreshes package information, then asks the manager
        /// to update itself, which reports through isUpdated whether it did.
        /// </summary>
        private void CheckPackagesSeparateTask()
        {
            try
            {
                Logger.Info("Start checking packages");

                _updaterManager.CheckPackages();
                var result = _updaterManager.UpdateYourself(out var isUpdated);
                if (!result.IsSuccess())
                {
                    throw new Exception(result.Message);
                }

                // When the self-update reports that it updated, the state is left at Checking;
                // only the other branch sets Ready.
                if (result.IsSuccess() & isUpdated)
                {
                    Logger.Info("The service will be restarted");
                }
                else
                {
                    _stateInfo.UpdateState(UpdaterState.Ready);
                }
            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
                _stateInfo.UpdateState(UpdaterState.Failed, $"{exc.Message} {ErrorMessages.DOWNLOAD_LOGS_ERR_MSG}");
            }
        }

        /// <summary>
        /// Returns a failed result to send back when the state is None, Initialization,
        /// Installing or the given alsoRefusedState, and null when the command may proceed.
        /// </summary>
        private DtoOperationResult PluginIsNotReady(UpdaterState? alsoRefusedState = null)
        {
            // The state is read once, so the log line and the checks below see the same value.
            var state = _stateInfo.UpdaterState;
            this.Logger.Debug($"Current Updater state: {state}");
            // With alsoRefusedState null, the nullable comparison never matches, so only the first
            // three states are refused; UpdatePackages passes Checking to refuse that state as
            // well.
            if (state == UpdaterState.None
                || state == UpdaterState.Initialization
                || state == UpdaterState.Installing
                || state == alsoRefusedState)
            {
                string message = $"Operation cannot be performed because the updater is in '{state}' state.";
                this.Logger.Error(message);

                return DtoOperationResult.Failed(message);
            }

            return null;
        }
    }
}
