/*
 * Reports the updater's current state and progress under api/v2/status, with both actions
 * restricted by AuthorizeLocalhost. Both call the IUpdaterService that the ModelController base
 * exposes as Service. Whatever the service returns is wrapped in a 200 response without being
 * inspected.
 */
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Filters;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// State and Progress.
    /// </summary>
    [Route("api/v2/status")]
    public class StatusController : ModelController<IUpdaterService>
    {
        /// <summary>
        /// Hands the base a new ServiceRoot along with the platform and repository; no other setup
        /// is done here.
        /// </summary>
        public StatusController(IPlatform platform, IDataServiceRepository repository)
            : base(platform, repository, new ServiceRoot())
        {
        }

        /// <summary>
        /// Get State.
        /// </summary>
        /// <returns></returns>
        [HttpGet("state")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(StateModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetState()
        {
            // There is no null check or error mapping: the state is returned as it is, and an
            // exception from the service is left to the pipeline.
            var state = Service.GetState();

            return Ok(state);
        }

        /// <summary>
        /// Get Progress.
        /// </summary>
        /// <returns></returns>
        [HttpGet("progress")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(ProgressModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetProgress()
        {
            // Same pattern as GetState: the progress object goes straight into Ok.
            var progress = Service.GetProgress();

            return Ok(progress);
        }
    }
}
