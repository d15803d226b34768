/*
 * Exercises the update manager's account and token endpoints over HTTP, with a fresh ProgramRun in
 * each test. Login posts credentials, and Token strips the "Bearer " prefix from the answer; Send
 * then puts that raw token in an Authorization header on other calls, or sends no header when the
 * token is null. The tests cover login, whoami, renewal, logout, token exchange on both auth paths
 * and validation by a directly built authentication service. They also cover the
 * AuthorizeLocalhost switch, which makes local status, task and time-zone endpoints demand a
 * token.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using LanroLia.Platform.InterfaceProvider.UpdateManager;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LanroLia.UpdateManager.Tests
{
    /// <summary>Accounts, tokens and localhost authorization (issue "Accounts, tokens").</summary>
    public class AccountTests : HostTest
    {
        /// <summary>
        /// Fails the test unless the answer is 200 and its token starts with "Bearer ".
        /// Substring(7) drops those seven characters, so "Bearer abc" yields "abc".
        /// </summary>
        private static string Token(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var token = response.Content.ReadFromJsonAsync<JsonElement>().Result.GetProperty("token").GetString();
            Assert.StartsWith("Bearer ", token);
            return token.Substring(7);
        }

        private static HttpResponseMessage Send(ProgramRun run, HttpMethod method, string path, string token)
        {
            // An empty JSON object is attached to every request, GETs included, so each verb
            // reaches the endpoint with a body.
            var request = new HttpRequestMessage(method, path) { Content = JsonContent.Create(new { }) };
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return run.Client.SendAsync(request).Result;
        }

        /// <summary>
        /// The username is padded with spaces, yet whoami later reports "operator", so login must
        /// accept the padded name.
        /// </summary>
        private static string Login(ProgramRun run) => Token(run.Post("api/v1/account/login", new { username = " operator ", password = "secret" }));

        [Fact]
        public void LoginGivesBearerTokenAndWrongPasswordIsRefused()
        {
            using var run = new ProgramRun();

            Login(run);
            Assert.Equal(HttpStatusCode.Unauthorized, run.Post("api/v1/account/login", new { username = "operator", password = "wrong" }).StatusCode);
        }

        [Fact]
        public void WhoAmIAnswersTheTokensUser()
        {
            using var run = new ProgramRun();
            var token = Login(run);

            var user = Send(run, HttpMethod.Get, "api/v1/account/whoami", token).Content.ReadFromJsonAsync<JsonElement>().Result;

            // The three fields are compared as one tuple, so a mismatch shows all of them; after
            // that, a missing token and an unknown token must each give 401.
            Assert.Equal(("7", "operator", "operator@localhost"), (user.GetProperty("uid").GetString(), user.GetProperty("username").GetString(), user.GetProperty("email").GetString()));
            Assert.Equal(HttpStatusCode.Unauthorized, Send(run, HttpMethod.Get, "api/v1/account/whoami", null).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Send(run, HttpMethod.Get, "api/v1/account/whoami", "unknown").StatusCode);
        }

        [Fact]
        public void RenewedTokenWorks()
        {
            using var run = new ProgramRun();

            // The token from login is spent on renewToken, and the token it returns must on its
            // own authorize whoami.
            var renewed = Token(Send(run, HttpMethod.Post, "api/v1/account/renewToken", Login(run)));

            Assert.Equal(HttpStatusCode.OK, Send(run, HttpMethod.Get, "api/v1/account/whoami", renewed).StatusCode);
        }

        [Fact]
        public void LogoutRevokesToken()
        {
            using var run = new ProgramRun();
            var token = Login(run);

            Assert.Equal(HttpStatusCode.OK, Send(run, HttpMethod.Post, "api/v1/account/logout", token).StatusCode);
            // After a successful logout, the very token that worked before must be refused.
            Assert.Equal(HttpStatusCode.Unauthorized, Send(run, HttpMethod.Get, "api/v1/account/whoami", token).StatusCode);
        }

        [Theory]
        [InlineData("api/v2/auth/token")]
        [InlineData("api/v1/auth/token")]
        public void IssuedTokenBuysNewTokenAndUnknownIsRefused(string path)
        {
            using var run = new ProgramRun();

            // Both auth paths must exchange a login token for a new working token and refuse an
            // unknown one.
            var token = Token(run.Post(path, new { token = Login(run) }));

            Assert.Equal(HttpStatusCode.OK, Send(run, HttpMethod.Get, "api/v1/account/whoami", token).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, run.Post(path, new { token = "unknown" }).StatusCode);
        }

        [Fact]
        public void OnlyAnIssuedTokenIsValid()
        {
            using var run = new ProgramRun();
            // Reflection finds the service type by its full name, and it is built outside the host
            // from the program's platform, an empty service provider and null. A token issued over
            // HTTP must still validate on this instance, while unknown and empty tokens must not.
            var type = typeof(UpdateManagerInterfaceProvider).Assembly.GetType("LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed.AuthenticationService");
            var service = (IAuthenticationService)Activator.CreateInstance(type, run.Platform, new ServiceCollection().BuildServiceProvider(), null);

            Assert.True(service.ValidateToken(Login(run)).IsValid);
            Assert.False(service.ValidateToken("unknown").IsValid);
            Assert.False(service.ValidateToken("").IsValid);
        }

        [Fact]
        public void LocalhostEndpointsNeedTokenOnlyWhenAuthorizeLocalhostIsSet()
        {
            using (var open = new ProgramRun())
            {
                Assert.Equal(HttpStatusCode.OK, open.Client.GetAsync("api/v2/status/state").Result.StatusCode);
            }

            // With AuthorizeLocalhost set, even an unknown task id answers 401 rather than a
            // lookup result, so authorization comes before the task is found. The same status
            // endpoint answers 200 once a login token is sent.
            using var run = new ProgramRun(settings: s => s["SiteSettings"]["NetworkSettings"]["AuthorizeLocalhost"] = true) { SettleOnDispose = false };
            Assert.Equal(HttpStatusCode.Unauthorized, run.Client.GetAsync("api/v2/status/state").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, run.Client.GetAsync("api/v2/tasks/unknown").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, run.Client.PutAsJsonAsync("api/v1/serviceHost/timeZone", new { timeZoneId = "UTC" }).Result.StatusCode);
            Assert.Equal(HttpStatusCode.OK, Send(run, HttpMethod.Get, "api/v2/status/state", Login(run)).StatusCode);
        }
    }
}
