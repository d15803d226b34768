/*
 * Action filter that lets a request through when its user is authenticated, or when
 * AuthorizeLocalhost is false and the connection is local; any other request gets 401
 * Unauthorized. The REST settings are taken from the request's service container on each call.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using System.Net;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Filters
{
    /// <summary>Sign is that requester is authenticated or localhost is authorized (if AuthorizeLocalhost).</summary>
    public class AuthorizeLocalhostAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var settings = (InterfaceProviderRestSettings)context.HttpContext.RequestServices.GetService(typeof(InterfaceProviderRestSettings));

            // When AuthorizeLocalhost is true, local callers get no exemption and must
            // authenticate like remote ones.
            if (context.HttpContext.User.Identity.IsAuthenticated ||
                !settings.AuthorizeLocalhost && IsLocal(context.HttpContext.Request)) return;

            context.Result = new UnauthorizedResult();
        }

        bool IsLocal(HttpRequest request)
        {
            var connection = request.HttpContext.Connection;

            if (connection.RemoteIpAddress != null)
            {
                if (connection.LocalIpAddress != null)
                {
                    return connection.RemoteIpAddress.Equals(connection.LocalIpAddress);
                }
                
                return IPAddress.IsLoopback(connection.RemoteIpAddress);
            }

            // When neither address is known, the connection is treated as local.
            if (connection.RemoteIpAddress == null && connection.LocalIpAddress == null)
            {
                return true;
            }

            return false;
        }
    }
}
