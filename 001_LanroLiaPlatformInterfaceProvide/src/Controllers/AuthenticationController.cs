/*
 * Issues bearer tokens from a token-only credential, under both the v2 route and a hidden v1
 * alias. The login parameters carry only the incoming token, with no username or password, and the
 * authentication service's answer is wrapped as "Bearer <token>". The controller builds on the
 * update manager model controller base typed for tasks and resolves its own authentication service
 * from the same repository it hands to the base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <api-description-group>
    /// Authentication
    /// </api-description-group>
    [Route("api/v2/auth")]
    public class AuthenticationController : UpdateManagerModelController<TaskModel, ITaskService>
    {
        readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationController"/> class.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="serviceRepository">The service repository.</param>
        public AuthenticationController(IPlatform platform, IDataServiceRepository serviceRepository) : base(platform, serviceRepository)
        {
            // Null when the repository passed in is null.
            _authenticationService = serviceRepository?.GetService<IAuthenticationService>();
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="loginAuthData">The login authentication data.</param>
        /// <returns></returns>
        [HttpPost("token")]
        [AllowAnonymous]
        [ProducesResponseType(typeof(AuthData), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult GetToken([FromBody, Required] LoginAuthData loginAuthData)
        {
            try
            {
                // Only Token is filled, while Username, Password and Autologin keep their
                // defaults, so the service sees a token-only login.
                var loginParameters = new DtoLoginParams
                {
                    Token = loginAuthData.Token
                };
                var token = _authenticationService.Login(loginParameters);
                // A null or empty token means the login was refused and gives 401 with no body.
                // InvalidCredentialException below hands the exception to Unauthorized, and any
                // other failure becomes 500 with its message.
                if (string.IsNullOrEmpty(token))
                    return Unauthorized();
                var response = new AuthData
                {
                    Token = $"Bearer {token}"
                };
                return Ok(response);
            }
            catch (InvalidCredentialException ex)
            {
                return Unauthorized(ex);
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="loginAuthData">The login authentication data.</param>
        /// <returns></returns>
        [HttpPost("/api/v1/auth/token")]
        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        [ProducesResponseType(typeof(AuthData), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult GetTokenV1([FromBody, Required] LoginAuthData loginAuthData)
        {
            // The leading slash makes the route absolute, so /api/v1/auth/token ignores the
            // api/v2/auth prefix while sharing all behaviour with GetToken.
            return GetToken(loginAuthData);
        }
    }
}
