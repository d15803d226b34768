/*
 * Lists, checks and installs update packages through the IUpdaterService that the base exposes as
 * Service, with every action behind AuthorizeLocalhost. The api/v2/updates check and install
 * actions inspect the service result. A failed result becomes 400 with an ErrorModel of code
 * CommandFailed and the service's message; otherwise they answer an empty 200. The v1 actions use
 * absolute routes, are hidden from API explorer output, and return whatever the service gives as
 * 200 without checking it.
 */
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Filters;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// Updater Controller.
    /// </summary>
    [Route("api/v2/updates")]
    public class UpdaterController : UpdateManagerModelController<UpdatePackageCollectionModel, IUpdaterService>
    {
        /// <summary>
        /// UpdatePackageCollectionModel is the item type argument given to the base; the service
        /// root is set up in UpdateManagerModelController.
        /// </summary>
        public UpdaterController(IPlatform platform, IDataServiceRepository repository)
            : base(platform, repository)
        {
        }

        /// <summary>
        /// Get Packages.
        /// </summary>
        [HttpGet]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(UpdatePackageCollectionModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetPackages()
        {
            // The package collection is returned as 200 with no null check.
            var result = Service.GetPackages();

            return Ok(result);
        }

        /// <summary>
        /// Check Packages. Task Id will be returned to check status.
        /// </summary>
        [HttpPost("check")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult CheckPackages()
        {
            var result = Service.CheckPackages();

            // IsSuccess is the only field read on the success path, and the 200 response has an
            // empty body, so callers learn nothing beyond the status code.
            if (!result.IsSuccess)
            {
                // The service's ErrorMessage becomes the Message of the ErrorModel, so the client
                // sees the service's own failure text.
                return BadRequest(new ErrorModel
                {
                    ErrorCode = ErrorModel.ErrorCodeEnum.CommandFailed,
                    Message = result.ErrorMessage
                });
            }

            return Ok();
        }

        /// <summary>
        /// Update Packages.
        /// </summary>
        [HttpPost("install")]
        [AuthorizeLocalhost]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult UpdatePackages([FromBody] UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            // The request body is handed to the service unchanged; the controller does no
            // validation.
            var result = Service.UpdatePackages(updatePackagesSettingsModel);

            // Same mapping as CheckPackages: a failure gives 400 with CommandFailed, and a success
            // gives an empty 200.
            if (!result.IsSuccess)
            {
                return BadRequest(new ErrorModel
                {
                    ErrorCode = ErrorModel.ErrorCodeEnum.CommandFailed,
                    Message = result.ErrorMessage
                });
            }

            return Ok();
        }

        /// <summary>
        /// Get Packages.
        /// </summary>
        [HttpGet("/api/v1/updates")]
        [AuthorizeLocalhost]
        [ApiExplorerSettings(IgnoreApi = true)]
        [ProducesResponseType(typeof(UpdatePackageCollectionModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult GetPackagesV1()
        {
            // The leading '/' in the route makes it absolute, replacing the api/v2/updates prefix
            // with /api/v1/updates. GetPackagesV1 is a separate service call from GetPackages.
            var result = Service.GetPackagesV1();

            return Ok(result);
        }

        /// <summary>
        /// Check Packages. Task Id will be returned to check status.
        /// </summary>
        [HttpPost("/api/v1/updates/check")]
        [AuthorizeLocalhost]
        [ApiExplorerSettings(IgnoreApi = true)]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult CheckPackagesV1()
        {
            // Unlike CheckPackages, the service result itself is the 200 body whatever it holds;
            // no other status code is chosen here.
            var result = Service.CheckPackagesV1();

            return Ok(result);
        }

        /// <summary>
        /// Update Packages.
        /// </summary>
        [HttpPost("/api/v1/updates/install")]
        [AuthorizeLocalhost]
        [ApiExplorerSettings(IgnoreApi = true)]
        [ProducesResponseType(typeof(TaskModel), 200)]
        [ProducesResponseType(typeof(ErrorModel), 400)]
        [ProducesResponseType(typeof(ErrorModel), 401)]
        [ProducesResponseType(typeof(ErrorModel), 403)]
        [ProducesResponseType(typeof(ErrorModel), 404)]
        [ProducesResponseType(typeof(ErrorModel), 500)]
        public virtual IActionResult UpdatePackagesV1([FromBody] UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            // As with CheckPackagesV1, the service result is sent back as 200 with no success
            // check.
            var result = Service.UpdatePackagesV1(updatePackagesSettingsModel);

            return Ok(result);
        }
    }
}
