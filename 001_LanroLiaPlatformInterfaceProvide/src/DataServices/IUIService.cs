using LanroLia.Common.InterfaceProvider.Rest.DataServices;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    /// <summary>
    /// User interface configuration service.
    /// </summary>
    public interface IUIService : IDataService
    {
    }
}
