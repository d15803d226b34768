/*
 * Holds one internal constant, the string "InterfaceProviderStub", which is visible only inside
 * this assembly.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Controllers;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Controllers;


namespace LanroLia.Platform.InterfaceProvider.UpdateManager
{
    internal static class StartUpParams
    {
        /// <summary>
        /// Because it is a compile-time constant, it can be used in attribute arguments and switch
        /// case labels.
        /// </summary>
        public const string InterfaceProviderStub = "InterfaceProviderStub";
    }
}
