using System.Diagnostics;
using LanroLia.Utils.Linux;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using LanroLia.Core;
using LanroLia.Platform.InterfaceProvider.UpdateManager;
using LanroLia.Platform.Plugin.UpdateManager;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>
    /// The machine side of the tests: a local apt repository of demo packages, shell commands and
    /// the clean-up of what the tests leave on the machine.
    /// </summary>
    public static class Host
    {
        public const string Root = "/tmp/lanrolia-tests";
        public const string RepoDir = Root + "/repo";
        public const string ListFile = "/etc/apt/sources.list.d/lanrolia-tests.list";
        public const string SeedListFile = "/etc/apt/sources.list.d/lanrolia-tests-seed.list";
        public const string StubLog = "/var/log/lanrolia-stubs.log";
        public const string RebootRequired = "/run/reboot-required";
        public static readonly string SourceLine = $"deb [trusted=yes] file:{RepoDir} ./";

        public static string Run(string command) => BashHelper.ExecuteBashCommandWithRedirectOutput(command, false, 600);

        /// <summary>Builds the package at that version into the repository and indexes it.</summary>
        public static void Publish(string name, string version)
        {
            var build = $"{Root}/build/{name}_{version}";
            Directory.CreateDirectory(build + "/DEBIAN");
            File.WriteAllText(build + "/DEBIAN/control",
                $"Package: {name}\nVersion: {version}\nArchitecture: all\nMaintainer: Tests <tests@localhost>\nDescription: Update manager test package\n");
            Directory.CreateDirectory(RepoDir);
            Run($"chmod -R 755 {Root} && dpkg-deb --build {build} {RepoDir}/{name}_{version}_all.deb >/dev/null "
                + $"&& cd {RepoDir} && dpkg-scanpackages --multiversion . /dev/null > Packages 2>/dev/null");
        }

        /// <summary>
        /// Installs that version from the repository, as the appliance had it before the tests, through
        /// a list of its own: the plug-in loads versions before it writes its lists.
        /// </summary>
        public static void Install(string name, string version)
        {
            File.WriteAllText(SeedListFile, SourceLine + "\n");
            Run($"apt-get update >/dev/null 2>&1; apt-get install -y --allow-downgrades {name}={version} >/dev/null");
        }

        /// <summary>The installed version of the package, or null.</summary>
        public static string InstalledVersion(string name)
        {
            var output = Run($"dpkg-query -W -f='${{Status}} ${{Version}}' {name} 2>/dev/null || true").Split(' ');
            return output.Length == 4 && output[2] == "installed" ? output[3] : null;
        }

        public static string[] StubLogLines() => File.Exists(StubLog) ? File.ReadAllLines(StubLog) : Array.Empty<string>();

        /// <summary>Waits until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 120)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }

                Thread.Sleep(300);
            }

            return true;
        }

        /// <summary>Removes the demo packages, the repository, its lists and the reboot marker.</summary>
        public static void Clean()
        {
            Run("timeout 300 bash -c 'while [ -n \"$(atq)\" ] || pgrep -x apt >/dev/null; do sleep 0.5; done' || true");
            Run($"dpkg --purge lanrolia-demo lanrolia-updater-demo >/dev/null 2>&1; rm -f /etc/apt/sources.list.d/lanrolia-tests*.list "
                + $"/var/lib/apt/lists/*lanrolia-tests* {RebootRequired}; rm -rf {Root}");
        }
    }

    /// <summary>
    /// One run of the program as the host program joins it: the test settings written to the base
    /// directory, the platform, the real plug-in and the real REST provider on a free loopback port.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        private readonly UpdateManagerInterfaceProvider _provider;

        public ProgramRun(Action<JsonObject> settings = null, Action<JsonObject> productConfig = null, params string[] args)
        {
            var port = FreePort();
            var appSettings = JsonNode.Parse($$"""
                {
                  "ProductName": "Update Manager", "ProductVersion": "1.0.0", "ProductId": "updatemanager", "ConfigId": "default",
                  "configUrl": "http://127.0.0.1:1/config.json", "keepOldConfigs": true, "configCheckPeriod": 24,
                  "TimeoutsInSec": { "bash": 300 },
                  "PlatformAuthenticatorConfig": {
                    "CertificatesDirectoryPath": "{{Host.Root}}/certificates",
                    "Users": [ { "Uid": "7", "Name": "operator", "Email": "operator@localhost", "Password": "secret" } ]
                  },
                  "SiteSettings": { "NetworkSettings": { "API_port": {{port}}, "UseLocalhost": true, "AuthorizeLocalhost": false } }
                }
                """).AsObject();
            settings?.Invoke(appSettings);
            var config = JsonNode.Parse($$"""
                {
                  "ProductId": "updatemanager", "ConfigId": "default", "NotificationUrl": "http://127.0.0.1:1/notify",
                  "UpdaterOriginId": "updater", "UpdaterServiceName": "lanrolia-update-manager",
                  "Origins": [
                    { "Id": "updater", "Name": "Updater", "SourcesListName": "sources.list.d/lanrolia-tests.list",
                      "Repositories": [ "{{Host.SourceLine}}" ], "CheckForUpdatesOnStartup": false, "CheckPeriod": "24",
                      "AutoupdateEnabled": false, "SelectedPackages": [ "lanrolia-updater-demo" ] },
                    { "Id": "demo", "Name": "Demo", "SourcesListName": "sources.list.d/lanrolia-tests.list",
                      "Repositories": [ "{{Host.SourceLine}}" ], "CheckForUpdatesOnStartup": false, "CheckPeriod": "24",
                      "AutoupdateEnabled": false, "SelectedPackages": [ "lanrolia-demo" ], "PostUpdateScript": "{{Host.Root}}/post-update.sh" }
                  ]
                }
                """).AsObject();
            productConfig?.Invoke(config);
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), appSettings.ToJsonString());
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "updatemanager"));
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "updatemanager", "default.json"), config.ToJsonString());

            Platform = new CorePlatform(args);
            Plugin = new UpdateManagerManagementPlugin();
            Platform.LoadPlugin(Plugin);
            _provider = new UpdateManagerInterfaceProvider();
            _provider.Start(Platform);
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
        }

        public CorePlatform Platform { get; }

        public UpdateManagerManagementPlugin Plugin { get; }

        public HttpClient Client { get; }

        public JsonElement Get(string path) => Client.GetFromJsonAsync<JsonElement>(path).Result;

        public HttpResponseMessage Post(string path, object body = null) => Client.PostAsJsonAsync(path, body ?? new { }).Result;

        /// <summary>Whether disposing waits for a running check or install to end first.</summary>
        public bool SettleOnDispose { get; set; } = true;

        public string State() => Get("api/v2/status/state").GetProperty("state").GetString();

        /// <summary>Waits until the state endpoint reports the state.</summary>
        public bool WaitForState(string state, int seconds = 120) => Host.WaitFor(() => State() == state, seconds);

        public void Dispose()
        {
            if (SettleOnDispose)
            {
                Host.WaitFor(() => State() is not ("Checking" or "Updating"), 300);
            }

            Client.Dispose();
            _provider.Stop();
            Plugin.Dispose();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Base of the tests that run the program: a clean machine with demo packages published.</summary>
    public abstract class HostTest : IDisposable
    {
        public const string PostUpdateMarker = Host.Root + "/post-update.done";

        protected HostTest()
        {
            Host.Clean();
            Host.Publish("lanrolia-demo", "1.0.0");
            Host.Publish("lanrolia-updater-demo", "1.0.0");
            File.WriteAllText(Host.Root + "/post-update.sh", $"sleep 2\ntouch {PostUpdateMarker}\n");
        }

        public void Dispose() => Host.Clean();
    }
}
