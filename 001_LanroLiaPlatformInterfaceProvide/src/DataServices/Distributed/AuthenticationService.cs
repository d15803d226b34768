/*
 * Handles authentication requests for the update manager interface. Tokens, credentials and user
 * lookups go to an authorization service taken from the platform's services, and uploaded
 * certificates go to the platform's security provider. The constructor must run first: it fetches
 * both collaborators and initializes the authorization service with the web host's service
 * provider before any method uses it. Token results are either returned as they come or turned
 * into a validity flag, while a failed login becomes an exception.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using System;
using System.IO;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Distributed
{
    internal sealed class AuthenticationService : DataServiceBase, IAuthenticationService
    {
        private IAuthorizationService       _authService;
        private ISecurityProvider           _secProvider;
        private SignInManager<DtoUser>      _signInManager;
        private UpdateManagerManagementComponent _updateManagerComponent;

        public AuthenticationService(
            IPlatform                   platform,
            IServiceProvider            webServices,
            UpdateManagerManagementComponent    adapter)
        {
            _updateManagerComponent = adapter;

            _authService = platform.Services.GetService<IAuthorizationService>();
            _secProvider = platform.GetSecurityProvider();
            
            _authService.Initialize(webServices);

            _signInManager = webServices.GetService<SignInManager<DtoUser>>();
        }

        /// <summary>
        /// A null, empty or whitespace token is invalid without asking the authorization service.
        /// The check runs before Trim, so a null token never reaches it. Otherwise the token is
        /// valid only when a user is found for its trimmed text.
        /// </summary>
        public PlatformTokenInfo ValidateToken(string jwtToken)
        {
            return new PlatformTokenInfo { IsValid = !string.IsNullOrWhiteSpace(jwtToken) && _authService.FindUserByToken(jwtToken.Trim()) != null };
        }

        public string Login(DtoLoginParams loginParams)
        {
            var status = _authService.Login(loginParams);

            // Failure is reported by throwing InvalidCredentialException with the status message,
            // so callers get either a result or an exception, never a failed status.
            if (!status.IsSuccess)
            {
                throw new InvalidCredentialException(status.Message);
            }

            return status.GetResult(null);
        }

        public async Task<string> RenewTokenAsync(string token)
        {
            // The renewal itself runs synchronously; Task.FromResult only wraps its result to fit
            // the asynchronous signature.
            return await Task.FromResult(_authService.RenewJwt(token));
        }
        public bool Logout(string token)
        {
            return _authService.Logout(token);
        }

        public async Task<bool> SaveSSL(IFormFile file)
        {
            // The whole upload is buffered in memory so the security provider receives the
            // certificate as one byte array, and its boolean result is returned as is.
            using (var ms = new MemoryStream())
            {
                await file.CopyToAsync(ms);
                var fileBytes = ms.ToArray();
                return _secProvider.AddCertificate(fileBytes);
            }
        }

        public DtoUser GetUserInfoByToken(string token)
        {
            // Unlike ValidateToken, there is no blank-token guard here, so a null token throws
            // from Trim.
            return _authService.FindUserByToken(token.Trim());
        }

        public DtoUser GetUserInfoById(string userId)
        {
            return _authService.FindUserById(userId);
        }
    }
}
