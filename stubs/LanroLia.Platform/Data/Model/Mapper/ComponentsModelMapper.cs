// Stand-in for the vendor platform: the model mapper of the REST components.
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.Task;

namespace LanroLia.Common.Data.Model.Mapper
{
    /// <summary>
    /// Maps with hand-written mappers first and falls back to AutoMapper.
    /// </summary>
    public class ComponentsModelMapper : IModelsMapper
    {
        private readonly Dictionary<(Type Source, Type Destination), Func<object, object>> _mappers = new();
        private AutoMapper.IMapper _autoMapper;

        /// <summary>Binds the platform's own mappers (platform task to task model).</summary>
        public ComponentsModelMapper BindAllModelMappers()
        {
            Bind<DtoTask, TaskModel>(MapTask);
            return this;
        }

        /// <summary>Uses the AutoMapper configuration for every pair without a hand-written mapper.</summary>
        public ComponentsModelMapper BindAutoMappers(AutoMapper.MapperConfiguration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            _autoMapper = config.CreateMapper();
            return this;
        }

        public T Map<T>(object source)
        {
            if (source == null)
            {
                return default;
            }

            if (source is T same)
            {
                return same;
            }

            Func<object, object> mapper;
            lock (_mappers)
            {
                _mappers.TryGetValue((source.GetType(), typeof(T)), out mapper);
            }

            if (mapper != null)
            {
                return (T)mapper(source);
            }

            if (_autoMapper == null)
            {
                throw new InvalidOperationException($"No mapper from '{source.GetType()}' to '{typeof(T)}'.");
            }

            return (T)_autoMapper.Map(source, source.GetType(), typeof(T));
        }

        public IEnumerable<T> MapItems<T>(System.Collections.IEnumerable source)
        {
            if (source == null)
            {
                return new List<T>();
            }

            return source.Cast<object>().Select(Map<T>).ToList();
        }

        private void Bind<TSource, TDestination>(Func<TSource, TDestination> mapper)
        {
            lock (_mappers)
            {
                _mappers[(typeof(TSource), typeof(TDestination))] = source => mapper((TSource)source);
            }
        }

        private static TaskModel MapTask(DtoTask dto)
        {
            var model = new TaskModel(dto.Id)
            {
                Name = dto.Name,
                State = dto.State == DtoTaskState.Completed ? TaskModel.StateEnum.Completed : TaskModel.StateEnum.Running,
                Progress = new TaskProgressModel { PercentComplete = dto.PercentComplete }
            };

            if (dto.State != DtoTaskState.Completed)
            {
                return model;
            }

            var result = dto.Result;
            if (result != null && result.IsSuccess())
            {
                model.Result = new TaskResultModel { Status = TaskResultStatusEnum.Success, StatusCode = 0, Value = result.Value };
            }
            else
            {
                model.Result = new TaskResultModel
                {
                    Status = TaskResultStatusEnum.Failed,
                    StatusCode = 1,
                    ErrorMessage = result?.Message ?? "The task produced no result."
                };
            }

            return model;
        }
    }
}
