/*
 * Drives the host settings endpoints of a running program over HTTP: time zone, network settings,
 * the combined settings view, log level and the collect-logs error answers. Each test starts its
 * own ProgramRun on the clean machine HostTest prepares. Most tests write through a PUT and read
 * the value back through a GET, and unknown values are refused with 400.
 */
using System.Net;
using System.Net.Http.Json;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Host settings under /api/v1/serviceHost (issue "Host settings").</summary>
    public class ServiceHostTests : HostTest
    {
        [Fact]
        public void TimeZoneIsReadAndChangedAndUnknownZoneIsRefused()
        {
            using var run = new ProgramRun();
            var zones = run.Get("api/v1/serviceHost/timeZone");
            Assert.Contains("Europe/Paris", zones.GetProperty("availableTimeZones").EnumerateArray().Select(z => z.GetString()));
            // localTimeNow is in Unix seconds and must fall within a minute of the test's own
            // clock.
            Assert.InRange(zones.GetProperty("localTimeNow").GetInt64(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);

            Assert.Equal(HttpStatusCode.OK, run.Client.PutAsJsonAsync("api/v1/serviceHost/timeZone", new { timeZoneId = "Europe/Paris" }).Result.StatusCode);
            Assert.Equal("Europe/Paris", run.Get("api/v1/serviceHost/timeZone").GetProperty("timeZoneId").GetString());
            // An unknown zone id is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, run.Client.PutAsJsonAsync("api/v1/serviceHost/timeZone", new { timeZoneId = "Mars/Olympus" }).Result.StatusCode);
        }

        [Fact]
        public void NetworkSettingsAreReadAndStoredWithTheNewApiAddress()
        {
            using var run = new ProgramRun();
            Assert.False(string.IsNullOrEmpty(run.Get("api/v1/serviceHost/networkSettings").GetProperty("hostName").GetString()));

            var answer = run.Client.PutAsJsonAsync("api/v1/serviceHost/networkSettings", new { hostName = "appliance", enableDhcp = false, ipAddress = "127.0.0.2" }).Result;

            Assert.Equal($"http://127.0.0.2:{run.Client.BaseAddress.Port}", answer.Content.ReadAsStringAsync().Result);
            var stored = run.Get("api/v1/serviceHost/networkSettings");
            Assert.Equal(("appliance", "127.0.0.2"), (stored.GetProperty("hostName").GetString(), stored.GetProperty("ipAddress").GetString()));
            // With DHCP enabled, the answer is the literal "dhcp" rather than an address.
            Assert.Equal("dhcp", run.Client.PutAsJsonAsync("api/v1/serviceHost/networkSettings", new { hostName = "appliance", enableDhcp = true }).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ServiceHostSettingsAreRead()
        {
            using var run = new ProgramRun();

            var settings = run.Get("api/v1/serviceHost");

            // The combined view must report the same zone as the dedicated time zone endpoint.
            Assert.Equal(run.Get("api/v1/serviceHost/timeZone").GetProperty("timeZoneId").GetString(), settings.GetProperty("timeZoneId").GetString());
            Assert.False(string.IsNullOrEmpty(settings.GetProperty("hostName").GetString()));
        }

        [Fact]
        public void LogLevelIsChangedForThePlatformAndUnknownLevelIsRefused()
        {
            using var run = new ProgramRun();
            // The logger named after the platform shows whether the level took effect in NLog
            // itself, not only in the answer.
            var logger = NLog.LogManager.GetLogger("LanroLia.Platform");

            Assert.Equal(HttpStatusCode.OK, run.Client.PutAsJsonAsync("api/v1/serviceHost/logSettings", new { logLevel = "Trace" }).Result.StatusCode);
            Assert.Equal("Trace", run.Get("api/v1/serviceHost/logSettings").GetProperty("logLevel").GetString());
            Assert.True(logger.IsTraceEnabled);
            Assert.Equal(HttpStatusCode.BadRequest, run.Client.PutAsJsonAsync("api/v1/serviceHost/logSettings", new { logLevel = "Loud" }).Result.StatusCode);
            // Info is set back so later tests don't run with Trace, and the logger must follow it
            // down.
            run.Client.PutAsJsonAsync("api/v1/serviceHost/logSettings", new { logLevel = "Info" }).Wait();
            Assert.False(logger.IsTraceEnabled);
        }

        [Fact]
        public void CollectLogsAnswersNotFoundOrWhyTheTaskIsNoArchive()
        {
            using var run = new ProgramRun();
            var task = run.Platform.GetTaskManager().Run("Not logs", _ => CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete("text")));
            // Waiting for a result lets the endpoint see a finished task whose result is plain
            // text, not an archive.
            Assert.True(Host.WaitFor(() => task.GetDto().Result != null));

            // An unknown id answers 404, while a known task with a non-archive result answers 500
            // and names the wrong result type.
            Assert.Equal(HttpStatusCode.NotFound, run.Client.GetAsync("api/v1/serviceHost/collectLogs/unknown").Result.StatusCode);
            var answer = run.Client.GetAsync($"api/v1/serviceHost/collectLogs/{task.Id}").Result;
            Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
            Assert.Contains("Incorrect task result type", answer.Content.ReadAsStringAsync().Result);
        }
    }
}
