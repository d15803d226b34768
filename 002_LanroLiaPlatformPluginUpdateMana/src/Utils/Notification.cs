/*
 * Sends package version reports to a notification URL over HTTP. GetOriginRequest turns one
 * updated origin package into an OriginRequest with a single origin carrying its selected
 * packages' names and versions. SendPackageInfoAsync logs that request, serializes it with
 * System.Text.Json and posts it. One HttpClient per instance is shared by every send and exposed
 * through RequestClient.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using NLog;
using LanroLia.Platform.Plugin.UpdateManager.Helpers;
using LanroLia.Platform.Plugin.UpdateManager.RequestTypes;
using LanroLia.Platform.Plugin.UpdateManager.Updater.Types;

namespace LanroLia.Platform.Plugin.UpdateManager.Utils;

internal class Notification
{
    private HttpClient _httpClient;
    public HttpClient RequestClient => _httpClient;

    private readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();
    
    public Notification()
    {
        // A call that runs past seven seconds is cancelled and throws instead of waiting.
        _httpClient = new HttpClient
        {
            Timeout = new TimeSpan(0, 0, 7)
        };
    }

    public async Task SendPackageInfoAsync(string notificationUrl, OriginRequest origin)
    {
        _logger.Info($"Send notification to URL '{notificationUrl}' with the following data: {JsonSerializeHelper.FriendlySerialize(origin)}");
        var request = new HttpRequestMessage(HttpMethod.Post, notificationUrl);
        var json = JsonSerializer.Serialize(origin);
        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
        (await _httpClient.SendAsync(request)).EnsureSuccessStatusCode();
        _logger.Info("Notification has been sent");
    }

    public OriginRequest GetOriginRequest(OriginPackage updatedOriginPackage)
    {
        return new OriginRequest
        {
            Origins = new List<OriginInfo>
            {
                new OriginInfo
                {
                    Id = updatedOriginPackage.Id,
                    Packages = updatedOriginPackage.SelectedPackagesWithVersion.Select(package => new PackagesInfo
                    {
                        Name = package.PackageName,
                        AvailableVersion = package.AvailableVersion,
                        CurrentVersion = package.InstalledVersion
                    }).ToList()
                }
            }
        };
    }
}
