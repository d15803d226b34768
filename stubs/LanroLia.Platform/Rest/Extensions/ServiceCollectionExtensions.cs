// Stand-in for the vendor platform: registration helpers for the REST web application.
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using Microsoft.Extensions.DependencyInjection;

namespace LanroLia.Common.InterfaceProvider.Rest.Extensions
{
    /// <summary>Registers data services, components and stub data.</summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers <typeparamref name="TImpl"/> as the singleton <typeparamref name="TService"/>.</summary>
        public static IServiceCollection RegisterDataService<TService, TImpl>(this IServiceCollection services)
            where TService : class
            where TImpl : class, TService
        {
            services.AddSingleton<TService, TImpl>();
            return services;
        }

        /// <summary>Registers the component as a singleton.</summary>
        public static IServiceCollection RegisterComponent<T>(this IServiceCollection services)
            where T : class
        {
            services.AddSingleton<T>();
            return services;
        }

        /// <summary>Serves stub data from the StubData directory.</summary>
        public static IServiceCollection UseFileBasedStubData(this IServiceCollection services)
        {
            services.AddSingleton<IStubDataProvider, FileStubDataProvider>();
            return services;
        }
    }
}
