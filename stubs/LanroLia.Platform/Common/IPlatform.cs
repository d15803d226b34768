// Stand-in for the vendor platform: the platform as the plug-in and the provider see it.
using LanroLia.Common.Security;
using LanroLia.Common.Task;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Common
{
    /// <summary>The platform that hosts plug-ins and interface providers.</summary>
    public interface IPlatform
    {
        /// <summary>Start-up parameters and the application configuration.</summary>
        PlatformParameters Parameters { get; }

        /// <summary>The platform's services.</summary>
        PlatformServices Services { get; }

        ITaskManager GetTaskManager();

        ISecurityProvider GetSecurityProvider();
    }

    /// <summary>Start-up parameters: appsettings.json of the base directory plus the command line.</summary>
    public class PlatformParameters
    {
        private readonly HashSet<string> _switches;

        public PlatformParameters(IConfiguration appConfig, IEnumerable<string> args)
        {
            AppConfig = appConfig;
            _switches = new HashSet<string>(
                (args ?? Enumerable.Empty<string>()).Where(a => a.StartsWith("--")).Select(a => a.Substring(2).Split('=')[0]),
                StringComparer.OrdinalIgnoreCase);
        }

        public IConfiguration AppConfig { get; }

        /// <summary>True when the command line holds <c>--name</c>.</summary>
        public bool Exists(string name) => _switches.Contains(name);
    }

    /// <summary>The platform's service registry.</summary>
    public class PlatformServices
    {
        private readonly Dictionary<Type, object> _services = new();

        public void Register<T>(T service) where T : class
        {
            lock (_services)
            {
                _services[typeof(T)] = service;
            }
        }

        public T GetService<T>() where T : class
        {
            lock (_services)
            {
                return _services.TryGetValue(typeof(T), out var service) ? (T)service : null;
            }
        }
    }
}
