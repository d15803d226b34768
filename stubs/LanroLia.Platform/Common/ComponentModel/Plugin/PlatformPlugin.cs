// Stand-in for the vendor platform: base class of plug-ins and the command handler attribute.
using System.Reflection;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;

namespace LanroLia.Common.ComponentModel.Plugin.Attributes
{
    /// <summary>Marks the method that handles the named plug-in command.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PluginCommandHandlerAttribute : Attribute
    {
        public PluginCommandHandlerAttribute(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }
}

namespace LanroLia.Common.ComponentModel.Plugin
{
    using LanroLia.Common.ComponentModel.Plugin.Attributes;

    /// <summary>Base class of platform plug-ins.</summary>
    public abstract class PlatformPlugin : IDisposable
    {
        private bool _disposed;

        protected PlatformPlugin(ComponentInfo info)
        {
            Info = info;
        }

        public ComponentInfo Info { get; }

        public NLog.ILogger Logger { get; protected set; }

        /// <summary>The error that made initialization fail, if any.</summary>
        public Exception InitializationException { get; protected set; }

        /// <summary>Called once by the platform when it loads the plug-in.</summary>
        protected abstract bool OnInitialize(IPlatform platform);

        public abstract IEnumerable<string> GetSupportedCommandNames();

        internal bool Initialize(IPlatform platform) => OnInitialize(platform);

        /// <summary>
        /// Runs the method marked with <see cref="PluginCommandHandlerAttribute"/> for the command: the
        /// arguments bind in order, the context last. An unknown command gives a failed result.
        /// </summary>
        internal DtoOperationResult ExecuteCommand(string commandName, object[] args, ICommandExecutionContext context)
        {
            var handler = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<PluginCommandHandlerAttribute>()?.CommandName == commandName);
            if (handler == null)
            {
                return DtoOperationResult.Failed($"Command '{commandName}' is not supported by plug-in '{Info.Name}'.");
            }

            var parameters = handler.GetParameters();
            var values = new object[parameters.Length];
            var argIndex = 0;
            for (var i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType == typeof(ICommandExecutionContext))
                {
                    values[i] = context;
                }
                else if (args != null && argIndex < args.Length)
                {
                    values[i] = args[argIndex++];
                }
            }

            try
            {
                return (DtoOperationResult)handler.Invoke(this, values);
            }
            catch (TargetInvocationException exc)
            {
                return DtoOperationResult.Failed(exc.InnerException?.Message ?? exc.Message);
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
