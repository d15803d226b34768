/*
 * Runs the list, check and install jobs through the REST API against the host's apt, with packages
 * published and installed through Host before or after the program starts. Install builds the
 * request body for one package of one origin, and Versions reads a package's name, installed
 * version and available version as a tuple. The tests watch the updater state, the progress and
 * the v1 task resources at two fixed task ids. They also check how jobs refuse or answer while
 * another job is running.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>List, check and install over the REST API on real apt (issue "List, check and install").</summary>
    public class PackageJobsTests : HostTest
    {
        /// <summary>
        /// Substring(13) cuts off the thirteen characters of "api/v1/tasks/", leaving the bare id
        /// to compare with the taskId a v1 POST returns.
        /// </summary>
        private const string CheckTaskId = "api/v1/tasks/de658ae4-4366-4c44-a706-61a3c101d548";
        private const string InstallTaskId = "api/v1/tasks/ff21a594-03c0-40b6-9b00-5a5334f2bd36";

        /// <summary>
        /// Reboot defaults to false, and origins holds one origin with one package.
        /// </summary>
        private static object Install(string origin, string package, bool reboot = false) => new
        {
            performRebootIfRequired = reboot,
            origins = new[] { new { id = origin, packages = new[] { new { packageName = package } } } }
        };

        private static (string, string, string) Versions(JsonElement package) =>
            (package.GetProperty("packageName").GetString(), package.GetProperty("installedVersion").GetString(), package.GetProperty("availableVersion").GetString());

        [Fact]
        public void ListShowsEveryOriginWithItsVersionsOnBothApiVersions()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            using var run = new ProgramRun();

            // Both API versions must list the same origins in the same order, with updater first
            // and without packages.
            foreach (var path in new[] { "api/v2/updates", "api/v1/updates" })
            {
                var origins = run.Get(path).GetProperty("origins");
                Assert.Equal(new[] { "updater", "demo" }, origins.EnumerateArray().Select(o => o.GetProperty("id").GetString()));
                Assert.Empty(origins[0].GetProperty("packages").EnumerateArray());
                Assert.Equal(("lanrolia-demo", "1.0.0", "1.1.0"), Versions(origins[1].GetProperty("packages")[0]));
            }
        }

        [Fact]
        public void CheckRunsAptUpdateAndShowsNewVersionsOnV2AndV1()
        {
            Host.Install("lanrolia-demo", "1.0.0");
            using var run = new ProgramRun();
            // The package is published after the program starts, so 1.2.0 shows up only once a
            // check has run.
            Host.Publish("lanrolia-demo", "1.2.0");

            Assert.Equal(HttpStatusCode.OK, run.Post("api/v2/updates/check").StatusCode);
            Assert.Equal("Checking", run.State());
            // While the state is Checking, a second check is accepted with 200, but an install is
            // refused with 400.
            Assert.Equal(HttpStatusCode.OK, run.Post("api/v2/updates/check").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, run.Post("api/v2/updates/install", Install("demo", "lanrolia-demo")).StatusCode);
            var task = run.Get(CheckTaskId);
            // The running check task reports exactly 50 percent.
            Assert.Equal(("Running", 50), (task.GetProperty("state").GetString(), task.GetProperty("progress").GetProperty("percentComplete").GetInt32()));
            Assert.True(run.WaitForState("Done"));
            Assert.Equal(("lanrolia-demo", "1.0.0", "1.2.0"), Versions(run.Get("api/v2/updates").GetProperty("origins")[1].GetProperty("packages")[0]));

            Assert.Equal(CheckTaskId.Substring(13), run.Post("api/v1/updates/check").Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("taskId").GetString());
            Assert.True(run.WaitForState("Done"));
            task = run.Get(CheckTaskId);
            Assert.Equal(("Completed", "Success"), (task.GetProperty("state").GetString(), task.GetProperty("result").GetProperty("status").GetString()));
        }

        [Fact]
        public void CheckFailsWhenAptReportsAConfiguredHttpRepository()
        {
            // Nothing listens on the free port, so apt fails to download the index, and the check
            // ends Failed with apt's message.
            var repository = $"http://127.0.0.1:{ProgramRun.FreePort()}/debian";
            using var run = new ProgramRun(productConfig: config => config["Origins"][1]["Repositories"].AsArray().Add($"deb [trusted=yes] {repository} ./"));

            run.Post("api/v2/updates/check");

            Assert.True(run.WaitForState("Failed"));
            Assert.Contains("Some index files failed to download", run.Get("api/v2/status/state").GetProperty("errorMessage").GetString());
        }

        [Fact]
        public void InstallUpdatesConfiguredPackageRunsPostScriptAndMovesProgress()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            using var run = new ProgramRun();

            Assert.Equal(HttpStatusCode.OK, run.Post("api/v2/updates/install", Install("demo", "lanrolia-demo")).StatusCode);
            // Every poll's percentComplete is kept until the state reads Done.
            var seen = new List<int>();
            Assert.True(Host.WaitFor(() =>
            {
                seen.Add(run.Get("api/v2/status/progress").GetProperty("percentComplete").GetInt32());
                return run.State() == "Done";
            }));

            Assert.Equal("1.1.0", Host.InstalledVersion("lanrolia-demo"));
            Assert.True(File.Exists(PostUpdateMarker));
            var progress = run.Get("api/v2/status/progress");
            Assert.Equal((100, "Complete"), (progress.GetProperty("percentComplete").GetInt32(), progress.GetProperty("state").GetString()));
            // At least one sample must lie between 5 and 99, and the positive samples must not
            // decrease. Samples 0, 5, 40, 100 pass, while 0, 40, 5 fail because sorting changes
            // the order.
            Assert.Contains(seen, p => p >= 5 && p < 100);
            Assert.Equal(seen.Where(p => p > 0).OrderBy(p => p), seen.Where(p => p > 0));
        }

        [Fact]
        public void InstallOfUnconfiguredPackageFailsWithItsName()
        {
            using var run = new ProgramRun();

            // A v1 install of a package the demo origin does not configure must fail, with the
            // name in both the state error and the task result.
            run.Post("api/v1/updates/install", Install("demo", "lanrolia-unknown"));

            Assert.True(run.WaitForState("Failed"));
            Assert.Contains("lanrolia-unknown", run.Get("api/v2/status/state").GetProperty("errorMessage").GetString());
            var task = run.Get(InstallTaskId);
            Assert.Equal(("Completed", "Failed"), (task.GetProperty("state").GetString(), task.GetProperty("result").GetProperty("status").GetString()));
            Assert.Contains("lanrolia-unknown", task.GetProperty("result").GetProperty("errorMessage").GetString());
        }

        [Fact]
        public void InstallAsksForRebootWhenRequiredAndAllowed()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            // An empty file at Host.RebootRequired marks a reboot as needed. With
            // performRebootIfRequired true, the state then reports it, and a reboot line appears
            // in the stub log after the counted lines.
            File.WriteAllText(Host.RebootRequired, "");
            var before = Host.StubLogLines().Length;
            using var run = new ProgramRun();

            run.Post("api/v2/updates/install", Install("demo", "lanrolia-demo", reboot: true));

            Assert.True(run.WaitForState("Done"));
            Assert.True(run.Get("api/v2/status/state").GetProperty("rebootRequired").GetBoolean());
            Assert.True(Host.WaitFor(() => Host.StubLogLines().Skip(before).Any(l => l.Contains(" reboot")), 10));
        }

        [Fact]
        public void V1InstallReportsRunningProgressThenReloadMessage()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            using var run = new ProgramRun();

            var taskId = run.Post("api/v1/updates/install", Install("demo", "lanrolia-demo")).Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("taskId").GetString();

            Assert.Equal(InstallTaskId.Substring(13), taskId);
            var task = run.Get(InstallTaskId);
            Assert.Equal("Running", task.GetProperty("state").GetString());
            // Right after the POST, the task is running with progress from 0 to 95.
            Assert.InRange(task.GetProperty("progress").GetProperty("percentComplete").GetInt32(), 0, 95);
            Assert.True(run.WaitForState("Done"));
            task = run.Get(InstallTaskId);
            // After Done, the v1 task reads Completed with status Failed, statusCode 1 and a
            // message starting "The update has been completed.", which is how v1 reports a
            // finished install.
            Assert.Equal(("Completed", "Failed", 1), (task.GetProperty("state").GetString(), task.GetProperty("result").GetProperty("status").GetString(), task.GetProperty("result").GetProperty("statusCode").GetInt32()));
            Assert.StartsWith("The update has been completed.", task.GetProperty("result").GetProperty("errorMessage").GetString());
        }

        [Fact]
        public void CheckHandsSelfUpdateToAtAndStaysChecking()
        {
            Host.Install("lanrolia-updater-demo", "1.0.0");
            using var run = new ProgramRun { SettleOnDispose = false };
            Host.Publish("lanrolia-updater-demo", "1.1.0");

            run.Post("api/v2/updates/check");

            // The updater package reaches 1.1.0 while the state still reads Checking, so the check
            // hands the self-update on and does not finish itself.
            Assert.True(Host.WaitFor(() => Host.InstalledVersion("lanrolia-updater-demo") == "1.1.0"));
            Assert.Equal("Checking", run.State());
        }

        [Fact]
        public void ListAndCheckAnswerWhyWhileInstalling()
        {
            Host.Publish("lanrolia-demo", "1.1.0");
            Host.Install("lanrolia-demo", "1.0.0");
            using var run = new ProgramRun();
            run.Post("api/v2/updates/install", Install("demo", "lanrolia-demo"));
            // During an install, list answers 500 and check answers 400, both with this message
            // naming the current state.
            const string why = "Operation cannot be performed because the updater is in 'Installing' state.";

            var list = run.Client.GetAsync("api/v2/updates").Result;
            var check = run.Post("api/v2/updates/check");

            Assert.Equal(HttpStatusCode.InternalServerError, list.StatusCode);
            Assert.Equal(why, list.Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("message").GetString());
            Assert.Equal(HttpStatusCode.BadRequest, check.StatusCode);
            Assert.Equal(why, check.Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("message").GetString());
        }
    }
}
