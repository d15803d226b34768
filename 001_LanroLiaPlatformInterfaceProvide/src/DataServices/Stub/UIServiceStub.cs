/*
 * Registers a UI service on the stub data-service base. It adds no members of its own and only
 * passes the platform and stub data provider to the base constructor.
 */
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Utils;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Stub
{
    internal sealed class UIServiceStub : StubDataService, IUIService
    {
        public UIServiceStub(IPlatform platform,
                             IStubDataProvider dataProvider)
            : base(platform, dataProvider)
        {
        }
    }
}
