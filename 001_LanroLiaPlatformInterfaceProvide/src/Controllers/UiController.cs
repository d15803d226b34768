/*
 * Maps api/v1/ui to the IUIService data service. The class declares no actions of its own, so any
 * endpoints come from the ModelController base, which is built here with a new ServiceRoot.
 */
using Microsoft.AspNetCore.Mvc;
using LanroLia.Common;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    /// <summary>
    /// User Interface Configurations
    /// </summary>
    [Route("api/v1/ui")]
    public class UIController : ModelController<IUIService>
    {
        public UIController(IPlatform platform, IDataServiceRepository repository)
            : base(platform, repository, new ServiceRoot())
        {
        }
    }
}
