/*
 * Exposes the v1 account endpoints for logging in, logging out, renewing a bearer token and
 * reporting the current user. Each endpoint delegates to the authentication data service that the
 * constructor pulls from the service repository. Login and RenewToken wrap the raw token from the
 * service as "Bearer <token>", so the client can send it back unchanged in the Authorization
 * header. Logout and WhoAmI read the caller's token through the base controller's GetJwtToken. The
 * controller is hidden from the API explorer.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Authentication;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <api-description-group>
    /// Authentication
    /// </api-description-group>
    [ApiExplorerSettings(IgnoreApi = true)]
    [Produces("application/json")]
    [Route("api/v1/account")]
    public class AccountController : ApiController
    {
        /// <summary>
        /// Resolved once per controller instance, and null if the repository passed in is null.
        /// </summary>
        readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountController"/> class.
        /// </summary>
        /// <param name="serviceRepository">The repository for services.</param>
        public AccountController(IDataServiceRepository serviceRepository)
        {
            _authenticationService = serviceRepository?.GetService<IAuthenticationService>();
        }

        /// <summary>
        /// Logs in the specified login data.
        /// </summary>
        /// <param name="loginData">The login data.</param>
        /// <returns></returns>
        [HttpPost("login")]
        [AllowAnonymous]
        [ProducesResponseType(typeof(AuthData), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult Login([FromBody, Required] LoginData loginData)
        {
            try
            {
                // Only the username is trimmed, and the password is passed as typed. A null
                // username throws here and falls through to the general catch, which gives a 500
                // with the exception message.
                var loginParameters = new DtoLoginParams
                {
                    Username = loginData.Username.Trim(),
                    Password = loginData.Password,
                    Autologin = loginData.Autologin,
                    Token = loginData.Token
                };
                var token = _authenticationService.Login(loginParameters);
                // A null or empty token from the service means a refused login and gives 401 with
                // no body. The InvalidCredentialException path below instead passes the exception
                // to Unauthorized.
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
        /// Logouts this instance.
        /// </summary>
        /// <returns></returns>
        [HttpPost("logout")]
        [Authorize]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        public IActionResult Logout()
        {
            var token = GetJwtToken();
            // A false result from the service is reported as 404 rather than 401.
            if (!_authenticationService.Logout(token))
                return NotFound();

            return Ok("Logout successful");
        }

        /// <summary>
        /// Renews the token.
        /// </summary>
        /// <returns></returns>
        [HttpPost("renewToken")]
        [Authorize]
        [ProducesResponseType(typeof(AuthData), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public async Task<ActionResult<AuthData>> RenewToken()
        {
            try
            {
                // A missing Authorization header skips renewal entirely and ends in the 401 below.
                if (HttpContext.Request.Headers.TryGetValue("Authorization", out var token))
                {
                    // Replace strips every "Bearer " occurrence, not only a leading one. For
                    // example, "Bearer abc" becomes "abc", while a bare "abc" passes through
                    // unchanged.
                    var renewedToken = await _authenticationService.RenewTokenAsync(token.ToString().Replace("Bearer ", string.Empty));
                    if (!string.IsNullOrEmpty(renewedToken))
                        return Ok(new AuthData
                        {
                            Token = $"Bearer {renewedToken}"
                        });
                }
                // Reached both when the header is absent and when the service returns a null or
                // empty renewed token.
                return StatusCode(401);
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Gets the information about the logged user.
        /// </summary>
        /// <returns></returns>
        [HttpGet("whoami")]
        [Authorize]
        [ProducesResponseType(typeof(SessionInfo), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult WhoAmI()
        {
            // A null result covers both an expired token and an unknown user, and yields 401
            // carrying an explanatory exception.
            var userInfo = _authenticationService.GetUserInfoByToken(GetJwtToken());
            if (userInfo != null)
            {
                return Ok(new SessionInfo
                {
                    Uid = userInfo.Uid,
                    Username = userInfo.Name,
                    Email = userInfo.Email
                });
            }
            return Unauthorized(new InvalidCredentialException("Token is expired or user not found."));
        }
    }
}
