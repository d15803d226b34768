/*
 * Shared base for the update manager's model controllers. It passes a new ServiceRoot to
 * ModelController, so subclasses supply only the platform and repository, and it limits TItemType
 * to ModelObject types with a parameterless constructor.
 */
using LanroLia.Common;
using LanroLia.Common.Data.Model;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers
{
    public abstract class UpdateManagerModelController<TItemType, TModelService> : ModelController<TModelService>
        where TItemType : ModelObject, new()
        where TModelService : IDataService
    {
        public UpdateManagerModelController(IPlatform platform, IDataServiceRepository repository)
            : base(platform, repository, new ServiceRoot())
        {
        }
    }
}
