// Stand-in for the vendor platform: data services behind the REST controllers.
namespace LanroLia.Common.InterfaceProvider.Rest.DataServices
{
    /// <summary>Marks a service the controllers read their data from.</summary>
    public interface IDataService
    {
    }

    /// <summary>Finds registered data services.</summary>
    public interface IDataServiceRepository
    {
        /// <summary>The registered service, or null.</summary>
        T GetService<T>();
    }

    /// <summary>Finds data services in the web application's service provider.</summary>
    public class DataServiceRepository : IDataServiceRepository
    {
        private readonly IServiceProvider _services;

        public DataServiceRepository(IServiceProvider services)
        {
            _services = services ?? throw new ArgumentNullException(nameof(services));
        }

        public T GetService<T>()
        {
            return (T)_services.GetService(typeof(T));
        }
    }

    /// <summary>Base class of data services.</summary>
    public abstract class DataServiceBase : IDataService
    {
    }

    /// <summary>Base class of data services that read the live platform.</summary>
    public abstract class DistributedDataService<T> : DataServiceBase
    {
        protected DistributedDataService(IPlatform platform)
        {
            Platform = platform;
        }

        protected IPlatform Platform { get; }
    }
}
