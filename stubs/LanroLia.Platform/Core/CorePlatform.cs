// Stand-in for the vendor platform: the platform object that the host program creates.
using LanroLia.Common;
using LanroLia.Common.Appliance;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.Log;
using LanroLia.Common.Security;
using LanroLia.Common.Services;
using LanroLia.Common.Task;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Core
{
    /// <summary>
    /// The platform: configuration from appsettings.json in the base directory plus the command line,
    /// the services, the task manager and the loaded plug-ins.
    /// </summary>
    public class CorePlatform : IPlatform
    {
        private readonly TaskManager _taskManager = new();
        private readonly SecurityProvider _securityProvider = new();
        private readonly PluginsService _pluginsService = new();

        public CorePlatform(string[] args)
        {
            var appConfig = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: true)
                .AddCommandLine(args.Where(a => a.Contains('=')).ToArray())
                .Build();
            Parameters = new PlatformParameters(appConfig, args);

            PlatformLogManager.GetDefaultLogger().Info("Platform is starting.");
            Services = new PlatformServices();
            Services.Register<IPluginsService>(_pluginsService);
            Services.Register<IAuthorizationService>(new PlatformAuthorizationService(appConfig));
            Services.Register<ILogService>(new PlatformLogService());
            Services.Register<IPlatformApplianceManagementService>(new PlatformApplianceManagementService());
            Current = this;
        }

        /// <summary>The platform that was created last.</summary>
        public static CorePlatform Current { get; private set; }

        public PlatformParameters Parameters { get; }

        public PlatformServices Services { get; }

        public ITaskManager GetTaskManager() => _taskManager;

        public ISecurityProvider GetSecurityProvider() => _securityProvider;

        /// <summary>Registers the plug-in by its assembly name and initializes it.</summary>
        public bool LoadPlugin(PlatformPlugin plugin) => _pluginsService.Load(plugin, this);
    }
}
