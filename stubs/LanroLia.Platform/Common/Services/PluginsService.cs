// Stand-in for the vendor platform: the registry of loaded plug-ins.
using LanroLia.Common.Command;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.Plugin;
using LanroLia.Common.DTO;

namespace LanroLia.Common.Services
{
    /// <summary>Finds loaded plug-ins and runs their commands.</summary>
    public interface IPluginsService
    {
        /// <summary>The uid of the loaded plug-in with that uid, or null.</summary>
        ComponentUid LookupPlugin(string uid);

        /// <summary>Runs a command of the plug-in loaded from the named assembly.</summary>
        DtoOperationResult ExecuteCommand(string pluginName, string commandName, object[] args, ICommandExecutionContext context);
    }

    /// <summary>Keeps the loaded plug-ins by assembly name.</summary>
    public class PluginsService : IPluginsService
    {
        private readonly Dictionary<string, PlatformPlugin> _plugins = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers the plug-in under its assembly name and initializes it.</summary>
        public bool Load(PlatformPlugin plugin, IPlatform platform)
        {
            lock (_plugins)
            {
                _plugins[plugin.GetType().Assembly.GetName().Name] = plugin;
            }

            return plugin.Initialize(platform);
        }

        public ComponentUid LookupPlugin(string uid)
        {
            lock (_plugins)
            {
                return _plugins.Values.Select(p => p.Info.Uid).FirstOrDefault(u => string.Equals(u.Value, uid, StringComparison.OrdinalIgnoreCase));
            }
        }

        public DtoOperationResult ExecuteCommand(string pluginName, string commandName, object[] args, ICommandExecutionContext context)
        {
            PlatformPlugin plugin;
            lock (_plugins)
            {
                _plugins.TryGetValue(pluginName, out plugin);
            }

            return plugin == null
                ? DtoOperationResult.Failed($"Plug-in '{pluginName}' is not loaded.")
                : plugin.ExecuteCommand(commandName, args, context);
        }
    }
}
