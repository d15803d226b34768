/*
 * Process-wide singleton through which LoadSettings hands the platform and REST settings to the
 * web startup class and the request helpers.
 */
using LanroLia.Common;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Utils;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Common
{
    internal class UpdateManagerSharedDataProvider : Singleton<UpdateManagerSharedDataProvider>
    {
        public IPlatform Platform { get; set; }
        public InterfaceProviderRestSettings Settings { get; set; }
    }
}
