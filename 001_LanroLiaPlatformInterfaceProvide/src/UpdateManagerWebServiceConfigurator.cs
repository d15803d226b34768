/*
 * ASP.NET Core startup class for the UpdateManager REST API. The web host builds it, and it
 * receives the platform and settings through the UpdateManagerSharedDataProvider singleton rather
 * than through its constructor. Whether the InterfaceProviderStub startup parameter is present
 * decides if the task, event, UI and updater data services are stub or distributed
 * implementations. Components, model mappers with AutoMapperProfile, and Swagger filters are
 * registered through overrides of the WebServiceStarter hooks.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.StaticWebAssets;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.InterfaceProvider.Rest.Extensions;
using LanroLia.Common.Log.Extensions;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Common;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Components;
using LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Mappers;
using LanroLia.Utils;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager
{
    /// <summary> Base UpdateManager Rest API web service configurator.
    /// Customize when necessary configure web applicationby this flags:
    /// <para/>
    /// - This class is ASP.NET core Startup class and constructor signature must be keep match.
    /// It is called by ASP.NET core infrastructure only.
    /// </summary>
    internal class UpdateManagerWebServiceConfigurator : WebServiceStarter
    {
        private readonly bool IsStubMode;
        private readonly bool IsEventLogStubMode;

        public UpdateManagerWebServiceConfigurator(IConfiguration configuration) : base(configuration)
        {
            // These are null until UpdateManagerInterfaceProvider.LoadSettings has run, and
            // reading Parameters below would then fail with a NullReferenceException.
            _platform = Singleton<UpdateManagerSharedDataProvider>.Instance.Platform;
            _settings = Singleton<UpdateManagerSharedDataProvider>.Instance.Settings;
            // Only the parameter's existence matters, not its value.
            IsStubMode = _platform.Parameters.Exists(StartUpParams.InterfaceProviderStub);
        }

        /// <inheritdoc/>
        protected override void ConfigureDataServices(IServiceCollection services)
        {
            // Logs the chosen mode with the message; the null-conditional operator skips logging
            // when no logger is set.
            _logger?.WithContext().Bind(StartUpParams.InterfaceProviderStub, IsStubMode).Info("Configure data services");
            // These two are registered the same way in both modes: authentication always uses the
            // distributed service, and the service host always uses the stub.
            services.RegisterDataService<IAuthenticationService, DataServices.Distributed.AuthenticationService>()
                    .RegisterDataService<IServiceHostService, DataServices.Stub.ServiceHostService>();
            // Register stub data services
            if(IsStubMode)
            {
                // File-based stub data is switched on only in stub mode, before the four stub
                // services are registered.
                services.UseFileBasedStubData()
                        .RegisterDataService<ITaskService, DataServices.Stub.TaskServiceStub>()
                        .RegisterDataService<IEventService, DataServices.Stub.EventServiceStub>()
                        .RegisterDataService<IUIService, DataServices.Stub.UIServiceStub>()
                        .RegisterDataService<IUpdaterService, DataServices.Stub.UpdaterServiceStub>();
            }
            else
            {
                // In live mode the same four interfaces are bound to distributed implementations,
                // so an interface added to one branch needs a counterpart in the other.
                services.RegisterDataService<ITaskService, DataServices.Distributed.TaskService>()
                        .RegisterDataService<IEventService, DataServices.Distributed.EventService>()
                        .RegisterDataService<IUIService, DataServices.Distributed.UIService>()
                        .RegisterDataService<IUpdaterService, DataServices.Distributed.UpdaterService>();
            }

        }

        /// <inheritdoc/>
        protected override void ConfigureComponents(IServiceCollection services)
        {
            // Both components are registered regardless of stub mode.
            services
                .RegisterComponent<PlatformComponentAdapter>()
                .RegisterComponent<UpdateManagerManagementComponent>();
        }

        /// <inheritdoc/>
        protected override void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services)
        {
            // Model mappers found by BindAllModelMappers are bound first, then an AutoMapper
            // configuration that holds only AutoMapperProfile, so the DTO/model pairs declared in
            // that profile map through it.
            mapper
                .BindAllModelMappers()
                .BindAutoMappers(new AutoMapper.MapperConfiguration(cfg =>
                {
                    cfg.AddProfile(new AutoMapperProfile());
                }));
        }
        
        /// <inheritdoc/>
        protected override SwaggerGenOptions SwaggerSetupFilters(SwaggerGenOptions options)
        {
            // Keeps the base filters, adds none, and returns the same options instance.
            base.SwaggerSetupFilters(options);
            return options;
        }

        /// <inheritdoc/>
        protected override WebConfiguration GetWebConfiguration()
        {
            // Customize web configuration here
            return null;
        }
    }
}
