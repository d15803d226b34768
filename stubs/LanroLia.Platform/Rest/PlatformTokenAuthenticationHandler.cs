// Stand-in for the vendor platform: bearer-token authentication of the REST web application.
using System.Security.Claims;
using System.Text.Encodings.Web;
using LanroLia.Common.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace LanroLia.Common.InterfaceProvider.Rest
{
    /// <summary>
    /// Authenticates "Authorization: Bearer &lt;token&gt;" against the platform's authorization service.
    /// </summary>
    internal sealed class PlatformTokenAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "Bearer";

        private const string Prefix = "Bearer ";

        private readonly IPlatform _platform;

        public PlatformTokenAuthenticationHandler(
            IOptionsMonitor<AuthenticationSchemeOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder,
            IPlatform platform)
            : base(options, logger, encoder)
        {
            _platform = platform;
        }

        protected override System.Threading.Tasks.Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            return System.Threading.Tasks.Task.FromResult(Authenticate());
        }

        private AuthenticateResult Authenticate()
        {
            var header = Request.Headers.Authorization.ToString().Trim();
            if (!header.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticateResult.NoResult();
            }

            var token = header.Substring(Prefix.Length).Trim();
            if (token.Length == 0)
            {
                return AuthenticateResult.Fail("The bearer token is empty.");
            }

            var authorization = _platform?.Services.GetService<IAuthorizationService>();
            if (authorization == null)
            {
                return AuthenticateResult.Fail("The platform has no authorization service.");
            }

            Authentication.DTO.DtoUser user;
            try
            {
                user = authorization.FindUserByToken(token);
            }
            catch (Exception exc)
            {
                return AuthenticateResult.Fail(exc);
            }

            if (user == null)
            {
                return AuthenticateResult.Fail("The token is unknown or expired.");
            }

            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.NameIdentifier, user.Uid ?? string.Empty),
                new Claim(ClaimTypes.Name, user.Name ?? string.Empty)
            };
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, Scheme.Name));
            return AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name));
        }
    }
}
