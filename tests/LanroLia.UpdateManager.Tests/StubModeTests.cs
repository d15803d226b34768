/*
 * With --InterfaceProviderStub, the REST provider answers from stub data: a listed package, state
 * Done, full progress, accepted check and install calls, and a demo task that rises to Completed.
 * Without the flag, the tests check that the tasks list shows tasks run on the platform, that
 * Swagger carries controller comments but leaves some routes out, and that Home answers 404.
 */
using System.Net;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Stub mode, the tasks list, Swagger and the home route (issue "Stub mode").</summary>
    public class StubModeTests : HostTest
    {
        [Fact]
        public void StubModeAnswersFromStubData()
        {
            // The flag reaches CorePlatform as a command-line argument.
            using var run = new ProgramRun(args: "--InterfaceProviderStub");

            // The stub package is the update manager itself, not one of the published demo
            // packages.
            var package = run.Get("api/v2/updates").GetProperty("origins")[0].GetProperty("packages")[0];
            Assert.Equal("lanrolia-update-manager", package.GetProperty("packageName").GetString());
            Assert.Equal("Done", run.State());
            Assert.Equal(100, run.Get("api/v2/status/progress").GetProperty("percentComplete").GetInt32());
            Assert.Equal(HttpStatusCode.OK, run.Post("api/v2/updates/check").StatusCode);
            // An empty origins list is still accepted in stub mode.
            Assert.Equal(HttpStatusCode.OK, run.Post("api/v2/updates/install", new { origins = Array.Empty<object>() }).StatusCode);
        }

        [Fact]
        public void StubModeListsDemoTaskRisingToCompletion()
        {
            using var run = new ProgramRun(args: "--InterfaceProviderStub");

            // The first listed task is the stub demo task, which may take up to 90 seconds to
            // reach Completed at 100 percent.
            var task = run.Get("api/v2/tasks").GetProperty("members")[0];
            var path = "api/v2/tasks/" + task.GetProperty("id").GetString();
            Assert.True(Host.WaitFor(() => run.Get(path).GetProperty("state").GetString() == "Completed", 90));
            Assert.Equal(100, run.Get(path).GetProperty("progress").GetProperty("percentComplete").GetInt32());
            Assert.Equal(HttpStatusCode.NotFound, run.Client.GetAsync("api/v2/tasks/unknown").Result.StatusCode);
        }

        [Fact]
        public void TasksListsPlatformTasks()
        {
            using var run = new ProgramRun();
            var task = run.Platform.GetTaskManager().Run("Platform task", _ => CommandResponse.CreateCompleteResponse(DtoOperationResult.Complete()));

            var ids = run.Get("api/v2/tasks").GetProperty("members").EnumerateArray().Select(t => t.GetProperty("id").GetString());

            // A task started directly on the task manager appears in the list under its id.
            Assert.Contains(task.Id, ids);
            Assert.Equal(HttpStatusCode.NotFound, run.Client.GetAsync("api/v2/tasks/unknown").Result.StatusCode);
        }

        [Fact]
        public void SwaggerDescribesControllersWithTheirCommentsButNotIgnoredOnes()
        {
            using var run = new ProgramRun();

            var paths = run.Get("swagger/v1/swagger.json").GetProperty("paths");

            // The summary comes from the controller's comment, and the login and v1 updates routes
            // must be absent.
            Assert.Equal("Get Packages.", paths.GetProperty("/api/v2/updates").GetProperty("get").GetProperty("summary").GetString());
            Assert.True(paths.TryGetProperty("/api/v2/status/state", out _));
            Assert.False(paths.TryGetProperty("/api/v1/account/login", out _));
            Assert.False(paths.TryGetProperty("/api/v1/updates", out _));
        }

        [Fact]
        public void HomeAnswersNotFound()
        {
            using var run = new ProgramRun();

            Assert.Equal(HttpStatusCode.NotFound, run.Client.GetAsync("Home").Result.StatusCode);
        }
    }
}
