using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// This is the controller for "/Home" route. It handles all incoming requests to /Home/*
    /// </summary>
    public class HomeController : ApiController
    {
        /// <summary>
        /// Handles requests for the home page, which is not served.
        /// </summary>
        /// <returns>Returns a not found result.</returns>
        public IActionResult Index()
        {
            // Always answers 404, so the home route never serves content.
            return NotFound();
        }
    }
}
