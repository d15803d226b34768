/*
 * Runs a background polling loop that periodically refreshes the updater's own JSON config from a
 * URL and checks each configured origin for package updates. Each pass first fetches the remote
 * config when its check period has elapsed, writing it over the local file and restarting the
 * updater service if it differs. Then each due origin's package state is read through
 * IUpdaterManager, optionally auto-updated, and reported by HTTP POST to the notification URL.
 * Last-checked timestamps on the shared config and origin objects gate how often each check runs.
 * Between passes the loop waits about a minute, polling the cancellation token every five seconds.
 */
using System.Text;
using System.Text.Json;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.Interfaces;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using LanroLia.Platform.Plugin.UpdateManager.RequestTypes;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;
using LanroLia.Platform.Plugin.Utils;

namespace LanroLia.Platform.Plugin.UpdateManager.Updater
{
    /// <summary>
    /// Holds one HttpClient for both the config download and the notifications, and reuses the
    /// caller's config and origin objects, whose last-checked stamps it updates in place.
    /// </summary>
    public class AutoUpdater
    {
        /// <summary>
        /// Polling step of the pause between passes, so cancellation is noticed within about five
        /// seconds.
        /// </summary>
        private const int TIMEOUT_DELAY_MS = 5000;
        /// <summary>
        /// Converts a check period in hours to minutes for IsTimeToUpdate.
        /// </summary>
        private const int ONE_HOUR_MIN = 60;
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly UpdaterServiceConfig _updaterServiceConfig;
        private readonly List<AutoUpdaterOrigin> _autoUpdaterOrigins;
        private readonly string _notificationUrl;
        /// <summary>
        /// Only observed here, never cancelled; the loop ends when the owner cancels it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly HttpClient _httpClient;
        private readonly IUpdaterManager _updaterManager;

        public AutoUpdater(
            IUpdaterManager updaterManager,
            UpdaterServiceConfig updaterServiceConfig,
            List<AutoUpdaterOrigin> autoUpdaterOrigins,
            string notificationUrl,
            CancellationTokenSource cancellationTokenSource)
        {
            _updaterManager = updaterManager ?? throw new ArgumentNullException(nameof(updaterManager));
            _updaterServiceConfig = updaterServiceConfig ?? throw new ArgumentNullException(nameof(updaterServiceConfig));
            _autoUpdaterOrigins = autoUpdaterOrigins ?? throw new ArgumentNullException(nameof(autoUpdaterOrigins));
            _notificationUrl = notificationUrl ?? throw new ArgumentNullException(nameof(notificationUrl));
            _cancellationTokenSource = cancellationTokenSource ?? throw new ArgumentNullException(nameof(cancellationTokenSource));
            _httpClient = new HttpClient();
        }

        public void Run()
        {
            // Returns at once; CheckUpdates runs on a task until cancellation is requested.
            Task.Factory.StartNew(CheckUpdates);
        }

        private void CheckUpdates()
        {
            _logger.Info($"Run AutoUpdater task, input parameters:{Environment.NewLine}"
                         + $"UpdaterServiceConfig:{JsonSerializeHelper.FriendlySerialize(_updaterServiceConfig)}{Environment.NewLine}"
                         + $"AutoUpdaterOrigins:{JsonSerializeHelper.FriendlySerialize(_autoUpdaterOrigins)}{Environment.NewLine}"
                         + $"NotificationUrl: {_notificationUrl}");

            // Stays false only for the first pass, so origins with CheckForUpdatesOnStartup off
            // are skipped on startup.
            var firstRunCompleted = false;

            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                // When KeepOldConfigs is true, the remote config is never fetched.
                if (!_updaterServiceConfig.KeepOldConfigs && IsTimeToUpdate(_updaterServiceConfig.LastTimeCheckedUtc, _updaterServiceConfig.CheckPeriodHours))
                {
                    CheckUpdaterConfig();
                }

                foreach (var autoUpdaterOrigin in _autoUpdaterOrigins)
                {
                    // Origins whose period has not elapsed are skipped; with a period of 0 hours
                    // an origin is due on every pass.
                    if (!IsTimeToUpdate(autoUpdaterOrigin.LastTimeCheckedUtc, autoUpdaterOrigin.CheckPeriodHours)) continue;

                    // The out flag is true only after a successful self-update of the updater's
                    // own origin.
                    CheckOriginUpdates(autoUpdaterOrigin, firstRunCompleted, out var serviceWillBeRestarted);

                    if (!serviceWillBeRestarted) continue;

                    _logger.Info("Updater service will be restarted");
                    // Ends only this pass over the origins; the while loop goes on until
                    // cancellation.
                    break;
                }

                firstRunCompleted = true;

                // Measures the pause from here; the loop exits once more than one minute has
                // passed, after about 12 or 13 five-second delays, or earlier on cancellation.
                var now = DateTime.UtcNow;
                var nowTicks = now.Ticks;
                TimeSpan timeFromStart;
                do
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    Task.Delay(TIMEOUT_DELAY_MS).Wait();
                    now = DateTime.UtcNow;
                    timeFromStart = TimeSpan.FromTicks(now.Ticks - nowTicks);
                }
                while (timeFromStart.TotalMinutes <= 1);
            }

            _logger.Warn("Cancellation request has been sent");
        }

        private void CheckUpdaterConfig()
        {
            try
            {
                _logger.Info($"Start checking new config for Updater service");

                // Blocks on the download; any HTTP failure lands in the catch below.
                var newUpdaterConfig = _httpClient.GetStringAsync(_updaterServiceConfig.ConfigUrl).Result;
                if (string.IsNullOrEmpty(newUpdaterConfig))
                {
                    _logger.Warn("New config is null or empty");
                    return;
                }

                // The local file is read only after a non-empty download, and a missing file
                // throws into the catch.
                var configPath = GetConfigPath();
                var updaterConfig = File.ReadAllText(configPath);
                _logger.Info($"Current Updater config:{Environment.NewLine}{updaterConfig}");
                _logger.Info($"New Updater config:{Environment.NewLine}{newUpdaterConfig}");

                // Compares the string hash codes of the current and downloaded text; when they
                // differ, the new text replaces the file and the service is restarted.
                if (updaterConfig.GetHashCode() != newUpdaterConfig.GetHashCode())
                {
                    _logger.Info($"Config will be updated");
                    File.WriteAllText(configPath, newUpdaterConfig);
                    _logger.Info($"Updater service wiil be restarted");
                    _updaterManager.RestartService(_updaterServiceConfig.UpdaterServiceName);
                }
                else
                {
                    _logger.Info($"There is no difference between configs. Skip config update.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to check config for Updater service: '{ex.Message}'");
            }
            finally
            {
                _logger.Info($"The next check config for Updater service will start in {_updaterServiceConfig.CheckPeriodHours} hours.");
                // Runs even after a failure or an empty download, so the next attempt waits a full
                // CheckPeriodHours.
                _updaterServiceConfig.UpdateLastTimeChecked();
            }
        }

        private void CheckOriginUpdates(AutoUpdaterOrigin origin, bool firstRunCompleted, out bool serviceWillBeRestarted)
        {
            serviceWillBeRestarted = false;
            try
            {
                _logger.Info($"Start checking updates for Origin {origin}");

                // On the first pass this returns early, yet the finally block still stamps the
                // origin, so its first real check comes one full period later.
                if (!origin.CheckForUpdatesOnStartup && !firstRunCompleted) return;

                // Matches the installed origin package by Id; a missing match is logged and
                // skipped.
                var originPackage = _updaterManager.CheckPackages().FirstOrDefault(op => op.Id == origin.Id);

                if (originPackage == null)
                {
                    _logger.Warn($"Origin package not found");
                    return;
                }

                DtoOperationResult result;
                bool isUpdaterSelfUpdated;
                // result stays null when auto-update is disabled or nothing newer is available,
                // and then no failure can be raised.
                CheckAutoUpdate(origin, originPackage, out result, out isUpdaterSelfUpdated);

                if (result != null)
                {
                    if (!result.IsSuccess())
                    {
                        // A failed update is thrown here so the catch logs it and the notification
                        // is skipped.
                        throw new Exception(result.Message);
                    }
                    serviceWillBeRestarted = isUpdaterSelfUpdated;
                }

                // Uses plain string inequality, so any difference between installed and available
                // version strings counts, unlike the parsed comparison used for auto-update.
                var newPackages = originPackage.SelectedPackagesWithVersion
                    .Where(p => p.AvailableVersion != p.InstalledVersion)
                    .ToList();

                if (newPackages.Count == 0)
                {
                    _logger.Info($"No new version were found for the package {origin}. Skip sending notifications.");
                    return;
                }

                // The updater's own origin is checked and may self-update, but no notification is
                // ever sent for it.
                if (originPackage.Id != _updaterServiceConfig.UpdaterOriginId)
                {
                    var originRequest = GetOriginRequest(originPackage);
                    // Waits for the POST; a non-success status throws and is logged by the catch.
                    SendPackageInfoAsync(_notificationUrl, originRequest).Wait();
                }
                _logger.Info($"Checking updates for Origin {origin} has been completed");
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to check updates for Origin, {origin}: '{ex.Message}'");
            }
            finally
            {
                _logger.Info($"The next check updates for Origin, {origin}, will start in {origin.CheckPeriodHours} hours.");
                // Always stamps the origin, whether the check succeeded, failed or returned early.
                origin.UpdateLastTimeChecked();
            }
        }

        private bool IsTimeToUpdate(DateTime lastTimeChecked, int checkPeriodHours)
        {
            var now = DateTime.UtcNow;
            // Due once elapsed minutes reach the period; for example, with 6 hours it is due 360
            // minutes after the last check.
            return now.Subtract(lastTimeChecked).TotalMinutes >= (checkPeriodHours * ONE_HOUR_MIN);
        }

        private string GetConfigPath()
        {
            // When the base directory ends with a separator, GetDirectoryName only strips that
            // separator and returns the directory itself.
            var directory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            if (directory == null)
                throw new Exception("The base directory not found");

            // Builds base/ProductId/ConfigId and appends ".json" to the whole path.
            return $"{Path.Combine(directory, _updaterServiceConfig.ProductId, _updaterServiceConfig.ConfigId)}.json";
        }

        private void CheckAutoUpdate(AutoUpdaterOrigin autoUpdaterOrigin, OriginPackage originPackage, out DtoOperationResult result, out bool serviceWillBeRestarted)
        {
            result = null;
            serviceWillBeRestarted = false;
            if (autoUpdaterOrigin.AutoUpdateEnabled)
            {
                _logger.Info($"Auto update is enabled for package {autoUpdaterOrigin}");

                // The updater's own origin always goes through UpdateYourself, without the version
                // comparison used for other origins.
                if (autoUpdaterOrigin.Id == _updaterServiceConfig.UpdaterOriginId)
                {
                    bool isUpdaterSelfUpdated;
                    result = _updaterManager.UpdateYourself(out isUpdaterSelfUpdated);
                    serviceWillBeRestarted = isUpdaterSelfUpdated;
                    return;
                }

                // Installs only when at least one selected package has a parsed available version
                // greater than its installed one.
                if (UpdateHelper.NewVersionIsAvailable(originPackage))
                {
                    _logger.Info($"New version of Origin {autoUpdaterOrigin} is available and will be installed");
                    result = UpdateOriginPackage(autoUpdaterOrigin, originPackage);
                    return;
                }

                _logger.Info($"Origin {autoUpdaterOrigin} does not need to be updated, you have the latest version");
            }
            else
            {
                _logger.Info($"Auto update is disabled for origin {autoUpdaterOrigin}");
            }
        }

        private DtoOperationResult UpdateOriginPackage(AutoUpdaterOrigin autoUpdaterOrigin, OriginPackage originPackage)
        {
            // Takes Id, Name and PostUpdateScript from the configured origin, and versions from
            // the installed package state.
            var dtoOriginPackage = GetDtoOriginPackage(autoUpdaterOrigin, originPackage);

            _logger.Debug($"Update for package:{JsonSerializeHelper.FriendlySerialize(dtoOriginPackage)}");

            var dtoUpdatePackagesSettings = new DtoUpdatePackagesSettings
            {
                Origins = new List<DtoOriginPackage>
                {
                    dtoOriginPackage
                }
            };

            // Sends a single-origin update request and returns its result to CheckAutoUpdate.
            return _updaterManager.UpdatePackages(dtoUpdatePackagesSettings);
        }

        private DtoOriginPackage GetDtoOriginPackage(AutoUpdaterOrigin autoUpdaterOrigin, OriginPackage originPackage)
        {
            return new DtoOriginPackage
            {
                Id = autoUpdaterOrigin.Id,
                Name = autoUpdaterOrigin.Name,
                PostUpdateScript = autoUpdaterOrigin.PostUpdateScript,
                Packages = originPackage.SelectedPackagesWithVersion
                    .Select(package => new DtoPackageVersions
                    {
                        PackageName = package.PackageName,
                        AvailableVersion = package.AvailableVersion,
                        InstalledVersion = package.InstalledVersion
                    })
                    .ToList()
            };
        }

        private OriginRequest GetOriginRequest(OriginPackage updatedOriginPackage)
        {
            // Wraps one origin in the request, listing every selected package, including those
            // whose versions match.
            return new OriginRequest
            {
                Origins = new List<OriginInfo>
                {
                    new OriginInfo
                    {
                        Id = updatedOriginPackage.Id,
                        Packages = updatedOriginPackage.SelectedPackagesWithVersion.Select(package =>
                            new PackagesInfo
                            {
                                Name = package.PackageName,
                                AvailableVersion = package.AvailableVersion,
                                CurrentVersion = package.InstalledVersion
                            })
                            .ToList()
                    }
                }
            };
        }

        private async Task SendPackageInfoAsync(string notificationUrl, OriginRequest origin)
        {
            _logger.Info($"Send notification to URL '{notificationUrl}' with the following data: {JsonSerializeHelper.FriendlySerialize(origin)}");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, notificationUrl);
            // The logged form is built by FriendlySerialize, but the body sent is the plain
            // JsonSerializer output.
            var json = JsonSerializer.Serialize(origin);

            requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
            var httpResponseMessage = await _httpClient.SendAsync(requestMessage);

            // Throws HttpRequestException on a non-success status, which the caller's Wait
            // surfaces.
            httpResponseMessage.EnsureSuccessStatusCode();

            _logger.Info("Notification has been sent");
        }
    }
}
