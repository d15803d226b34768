// Stand-in for the vendor platform: adapters between the REST layer and the platform.
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.DTO;
using LanroLia.Common.InterfaceProvider.Rest.Models;
using LanroLia.Common.Services;

namespace LanroLia.Common.InterfaceProvider.Rest.Components
{
    /// <summary>Gives the REST layer the platform and the model mapper.</summary>
    public class PlatformComponentAdapter
    {
        public PlatformComponentAdapter(IPlatform platform, IModelsMapper mapper)
        {
            Platform = platform;
            ModelsMapper = mapper;
        }

        public IPlatform Platform { get; }

        public IModelsMapper ModelsMapper { get; }
    }

    /// <summary>Runs the commands of one plug-in and maps their results to models.</summary>
    public abstract class PlatformPluginComponentAdapter
    {
        private readonly string _pluginName;

        /// <param name="pluginName">Assembly name of the plug-in.</param>
        /// <param name="mapper">When null, a mapper with the platform's own mappers is used.</param>
        protected PlatformPluginComponentAdapter(string pluginName, IPlatform platform, IModelsMapper mapper)
        {
            _pluginName = pluginName;
            Platform = platform;
            ModelsMapper = mapper ?? new ComponentsModelMapper().BindAllModelMappers();
        }

        public IPlatform Platform { get; }

        public IModelsMapper ModelsMapper { get; }

        /// <summary>The platform task with that id, or null.</summary>
        public TaskModel GetTask(string id)
        {
            var task = Platform?.GetTaskManager()?.GetTask(id);
            return task == null ? null : ModelsMapper.Map<TaskModel>(task.GetDto());
        }

        /// <summary>Runs the command and returns its value mapped to <typeparamref name="T"/>; throws when it fails.</summary>
        public T ExecutePluginCommand<T>(string name)
        {
            var result = RunCommand(name, Array.Empty<object>(), new SilentContext());
            if (!result.IsSuccess())
            {
                throw new InvalidOperationException(result.Message);
            }

            return ModelsMapper.Map<T>(result.Value);
        }

        /// <summary>Runs the command and reports whether it succeeded.</summary>
        public CommandResult ExecutePluginCommand(string name, params object[] args)
        {
            var result = RunCommand(name, args, new SilentContext());
            return new CommandResult { IsSuccess = result.IsSuccess(), ErrorMessage = result.Message };
        }

        /// <summary>Runs the command as a platform task and returns that task.</summary>
        public TaskModel ExecutePluginCommandAsync(string name, params object[] args)
        {
            var taskManager = Platform?.GetTaskManager() ?? throw new InvalidOperationException("The platform has no task manager.");
            var task = taskManager.Run(name, context => CommandResponse.CreateCompleteResponse(RunCommand(name, args, context)));
            return GetTask(task.Id);
        }

        private DtoOperationResult RunCommand(string name, object[] args, ICommandExecutionContext context)
        {
            var plugins = Platform?.Services.GetService<IPluginsService>()
                ?? throw new InvalidOperationException("The platform has no plug-ins service.");
            return plugins.ExecuteCommand(_pluginName, name, args ?? Array.Empty<object>(), context)
                ?? DtoOperationResult.Failed($"Command '{name}' returned no result.");
        }

        /// <summary>A context for synchronous commands: their progress goes nowhere.</summary>
        private sealed class SilentContext : ICommandExecutionContext, IProgress<CommandProgress>
        {
            public IProgress<CommandProgress> TaskProgress => this;

            public void Report(CommandProgress value)
            {
            }
        }
    }
}
