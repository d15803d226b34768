/*
 * Drives the auto-updater's background jobs through ProgramRun, with product config and settings
 * edited by callbacks before the program starts. Effects are observed from outside: packages
 * installed on the host, bodies posted to a LocalServer, the product config file, captured log
 * lines and the updater state. One LocalServer receives update notifications and can also serve a
 * replacement config. Most assertions poll with Host.WaitFor because the jobs run asynchronously
 * after start.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>The auto-updater's jobs (issue "Auto-updater").</summary>
    public class AutoUpdaterTests : HostTest
    {
        private const string ProductConfig = "updatemanager/default.json";

        private static Action<JsonObject> CheckOnStartup(string origin, LocalServer server, bool autoupdate = false) => config =>
        {
            // Origins are ordered updater then demo in the product config, so "updater" selects
            // index 0 and any other name selects index 1. NotificationUrl points at the local
            // server, so notifications land in its Posted queue.
            var index = origin == "updater" ? 0 : 1;
            config["Origins"][index]["CheckForUpdatesOnStartup"] = true;
            config["Origins"][index]["AutoupdateEnabled"] = autoupdate;
            config["NotificationUrl"] = server.Url + "notify";
        };

        private static Action<JsonObject> FetchConfigFrom(string configUrl) => settings =>
        {
            settings["keepOldConfigs"] = false;
            settings["configUrl"] = configUrl;
        };

        [Fact]
        public void StartupCheckRefreshesPackagesAndNotifiesNewVersions()
        {
            Host.Install("lanrolia-demo", "1.0.0");
            Host.Publish("lanrolia-demo", "1.1.0");
            using var server = new LocalServer();
            using var run = new ProgramRun(productConfig: CheckOnStartup("demo", server));

            Assert.True(Host.WaitFor(() => !server.Posted.IsEmpty));
            // Only the first notification is read. Its first origin is demo, whereas the API list
            // puts demo at index 1 after updater.
            var origin = JsonDocument.Parse(server.Posted.First()).RootElement.GetProperty("Origins")[0];
            var package = origin.GetProperty("Packages")[0];
            Assert.Equal(("demo", "lanrolia-demo", "1.0.0", "1.1.0"),
                (origin.GetProperty("Id").GetString(), package.GetProperty("Name").GetString(), package.GetProperty("CurrentVersion").GetString(), package.GetProperty("AvailableVersion").GetString()));
            Assert.Equal("1.1.0", run.Get("api/v2/updates").GetProperty("origins")[1].GetProperty("packages")[0].GetProperty("availableVersion").GetString());
        }

        [Fact]
        public void AutoupdateInstallsNewerVersionOfOrigin()
        {
            Host.Install("lanrolia-demo", "1.0.0");
            Host.Publish("lanrolia-demo", "1.1.0");
            using var server = new LocalServer();
            using var run = new ProgramRun(productConfig: CheckOnStartup("demo", server, autoupdate: true));

            Assert.True(Host.WaitFor(() => Host.InstalledVersion("lanrolia-demo") == "1.1.0"));
            Assert.True(Host.WaitFor(() => File.Exists(PostUpdateMarker), 30));
        }

        [Fact]
        public void AutoupdateOfUpdaterOriginSelfUpdatesWithoutNotification()
        {
            Host.Install("lanrolia-updater-demo", "1.0.0");
            Host.Publish("lanrolia-updater-demo", "1.1.0");
            using var server = new LocalServer();
            using var run = new ProgramRun(productConfig: CheckOnStartup("updater", server, autoupdate: true));

            Assert.True(Host.WaitFor(() => Host.InstalledVersion("lanrolia-updater-demo") == "1.1.0"));
            // Once the updater package reaches 1.1.0, nothing has been posted, so a self-update of
            // the updater origin sends no notification.
            Assert.Empty(server.Posted);
        }

        [Fact]
        public void ChangedConfigAtConfigUrlIsWrittenAndServiceRestarted()
        {
            using var server = new LocalServer();
            // Counting the existing stub log lines lets the restart check look only at lines
            // written after the program started.
            var before = Host.StubLogLines().Length;
            using var run = new ProgramRun(settings: FetchConfigFrom(server.Url + "config.json"), productConfig: config =>
            {
                // The callback sees the config the program will use, and the served copy differs
                // only in "Updater" becoming "Updater 2", so the fetched config counts as changed.
                server.Config = config.ToJsonString().Replace("\"Updater\"", "\"Updater 2\"");
            });

            var path = Path.Combine(AppContext.BaseDirectory, ProductConfig);
            // The local product config file must end up byte for byte equal to what the server
            // served.
            Assert.True(Host.WaitFor(() => File.ReadAllText(path) == server.Config, 30));
            Assert.True(Host.WaitFor(() => Host.StubLogLines().Skip(before).Any(l => l.Contains("systemctl restart lanrolia-update-manager")), 10));
        }

        [Fact]
        public void UnreachableConfigUrlIsLoggedAndLoopGoesOn()
        {
            Host.Install("lanrolia-demo", "1.0.0");
            Host.Publish("lanrolia-demo", "1.1.0");
            using var server = new LocalServer();
            using var log = new LogCapture("*AutoUpdater");
            // Nothing listens on the free port, so the config fetch fails; the startup check must
            // still notify, and the state must end at Done.
            using var run = new ProgramRun(settings: FetchConfigFrom($"http://127.0.0.1:{ProgramRun.FreePort()}/config.json"), productConfig: CheckOnStartup("demo", server));

            Assert.True(Host.WaitFor(() => !server.Posted.IsEmpty));
            Assert.True(log.Contains("Failed to check config for Updater service"));
            Assert.Equal("Done", run.State());
        }

        [Fact]
        public void ConfigUrlThatIsNotAbsoluteFailsStart()
        {
            // A relative path in configUrl makes start fail, and the status reports why.
            using var run = new ProgramRun(settings: FetchConfigFrom("updatemanager/default.json"));

            Assert.Equal("Failed", run.State());
            Assert.Contains("'configUrl' is not valid URL.", run.Get("api/v2/status/state").GetProperty("errorMessage").GetString());
        }

        [Fact]
        public void DisposingPluginStopsLoop()
        {
            using var log = new LogCapture("*AutoUpdater");
            // The run is created and disposed at once, and the auto-updater loop must then log its
            // cancellation request.
            new ProgramRun().Dispose();

            Assert.True(Host.WaitFor(() => log.Contains("Cancellation request has been sent"), 30));
        }
    }
}
