/*
 * Exposes host-machine settings over REST under api/v1/serviceHost: network, time zone, service
 * host and log settings, plus the result of a log-collection task. Every action forwards to the
 * IServiceHostService taken from the data-service repository in the constructor, and three private
 * helpers turn its answers into status codes. A null read becomes 204, and a false write becomes
 * 400 that echoes the submitted body. The network and time-zone writes and the log-task read turn
 * exceptions into 500 with the exception message.
 */
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Filters;
using Microsoft.AspNetCore.Http;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Utils;
using System;
using System.IO;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// Hidden from API explorer output, so none of these routes appear in generated API
    /// descriptions.
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("api/v1/serviceHost")]
    public class ServiceHostController : ApiController
    {

        private readonly IServiceHostService _service;

        public ServiceHostController(IDataServiceRepository repository)
        {
            // Construction fails with InvalidOperationException when the repository has no
            // IServiceHostService, so every action can use _service without a null check.
            _service = repository.GetService<IServiceHostService>()
                ?? throw new InvalidOperationException($"Requested service '{nameof(IServiceHostService)}' not found.");
        }

        /// <summary>
        /// Get network settings applied to host.
        /// </summary>
        /// <returns></returns>
        [Obsolete("This API was deprecated and will be removed in the future revisions.")]
        [HttpGet("networkSettings")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(HostNetworkSettings), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult GetNetworkSettings()
        {
            var result = _service.GetNetworkSettings();
            // A null result from the service becomes 204 No Content instead of 200 with an empty
            // body.
            return this.OkOrNoContent(result);
        }

        /// <summary>
        /// Change network settings of host.
        /// </summary>
        /// <param name="newSettings"> Network settings on which machine will be configured. </param>
        /// <returns>If successfully changed operational api uri will be returned: "http(s)://new.ip:newPort/" </returns>
        [Obsolete("This API was deprecated and will be removed in the future revisions.")]
        [HttpPut("networkSettings")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult UpdateNetworkSettings([FromBody] HostNetworkSettings newSettings)
        {
            try
            {
                var wasSet = _service.ChangeNetworkSettings(newSettings);
                if (wasSet)
                {
                    var scheme = this.HttpContext.Request.Scheme;
                    // The port comes from the incoming request, not from newSettings, so only the
                    // address part of the returned URI reflects the change.
                    var port = this.HttpContext.Request.GetApiPort().ToString();
                    return Ok(newSettings.EnableDhcp ? "dhcp" : $"{scheme}://{newSettings.IpAddress}:{port}");
                }
                // A false result from the service answers 400, with the submitted settings as the
                // body.
                return BadRequest(newSettings);
            }
            catch (Exception ex)
            {
                // Any exception thrown by the service ends as 500 carrying only ex.Message.
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Get Time zone settings of host machine.
        /// </summary>
        /// <returns></returns>
        [HttpGet("timeZone")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(HostTimeZoneSettings), 200)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult GetTimeZoneSettings()
        {
            var result = _service.GetTimeZoneSettings();
            return this.OkOrNoContent(result);
        }

        /// <summary>
        /// Change time zone settings of host.
        /// </summary>
        /// <param name="newSettings"></param>
        /// <returns></returns>
        [HttpPut]
        [Route("timeZone")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult ChangeHostTimeZoneSettings([FromBody] HostTimeZoneSettings newSettings)
        {
            try
            {
                var wasSet = _service.ChangeTimeZoneSettings(newSettings);
                // On success this is an empty 200; on false, 400 echoes newSettings back to the
                // caller.
                return this.OkOrBadRequest(wasSet, newSettings);
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Get Service Host settings of host machine.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(ServiceHostSettings), 200)]
        [ProducesResponseType(typeof(string), 204)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        public IActionResult GetServiceHostSettings()
        {
            var result = _service.GetServiceHostSettings();
            return this.OkOrNoContent(result);
        }

        /// <summary>
        /// Get result of task with collected logs file content. 
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns> <see cref="CollectLogsResult"/> </returns>
        [Obsolete("This API was deprecated and will be removed in the future revisions.")]
        [HttpGet("collectLogs/{taskId}")]
        [ProducesResponseType(typeof(CollectLogsResult), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        public IActionResult GetCollectLogsTask(string taskId)
        {
            // FileNotFoundException must be caught before the general Exception handler, because
            // C# rejects a more specific catch after a broader one; it maps to 404 with its
            // message, and every other failure maps to 500.
            try
            {
                var result = _service.GetCollectLogsTaskResult(taskId);
                // A null result answers 404, with the taskId as the body.
                return this.OkOrNotFound(result, taskId);
            }
            catch (FileNotFoundException ex)
            {
                return StatusCode(404, ex.Message);
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// Get log settings of host machine.
        /// </summary>
        /// <returns></returns>
        [HttpGet("logSettings")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(LogSettings), 200)]
        [ProducesResponseType(typeof(string), 204)]
        public IActionResult GetLogSettings()
        {
            var result = _service.GetLogSettings();
            return this.OkOrNoContent(result);
        }

        /// <summary>
        /// Set new log settings for host machine.
        /// </summary>
        /// <param name="logSettings">list of <see cref="LogSettings"/> name of target and severity level</param>
        /// <returns></returns>
        [HttpPut("logSettings")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        public IActionResult SetLogSettings([FromBody] LogSettings logSettings)
        {
            // There is no try block here, so an exception from SetLogSettings leaves the action
            // and is handled by the rest of the ASP.NET Core pipeline.
            var wasSet = _service.SetLogSettings(logSettings);
            return this.OkOrBadRequest(wasSet, logSettings);
        }

        #region helpers
        /// <summary>
        /// Returns Ok(obj) for a non-null object and NotFound(notFoundObj) otherwise. The class
        /// constraint keeps out value types, which can never be null.
        /// </summary>
        [NonAction]
        private IActionResult OkOrNotFound<T>(T obj, object notFoundObj = null) where T : class
        {
            return obj != null
                ? Ok(obj)
                : NotFound(notFoundObj);
        }

        /// <summary>
        /// The mirror of OkOrNotFound for reads where absence is normal: null gives 204 with no
        /// body.
        /// </summary>
        [NonAction]
        private IActionResult OkOrNoContent<T>(T obj) where T : class
        {
            return obj == null
                ? NoContent()
                : Ok(obj);
        }

        /// <summary>
        /// Unlike the other two helpers, the success branch carries no body; only the failure
        /// branch returns badRequestObj.
        /// </summary>
        [NonAction]
        private IActionResult OkOrBadRequest<T>(bool condition, T badRequestObj)
        {
            return condition
                ? Ok()
                : BadRequest(badRequestObj);
        }
        #endregion
    }
}
