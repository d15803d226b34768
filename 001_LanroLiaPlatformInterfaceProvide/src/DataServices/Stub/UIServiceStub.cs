using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.ExtendedStorage;
using LanroLia.Common.Data.Model.ExtendedStorage.V2;
using LanroLia.Common.Data.Model.Policy;
using LanroLia.Common.Data.Model.Products;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.ProductBuilders;
using LanroLia.Platform.InterfaceProvider.UpdateManager.ProductBuilders.Processors;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Utils;
using FileHelper = LanroLia.Platform.InterfaceProvider.UpdateManager.Utils.FileHelper;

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
