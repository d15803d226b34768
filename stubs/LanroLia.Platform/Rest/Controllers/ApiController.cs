// Stand-in for the vendor platform: base classes of the REST controllers.
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using Microsoft.AspNetCore.Mvc;

namespace LanroLia.Common.InterfaceProvider.Rest.Controllers
{
    /// <summary>Root of the data services a model controller works on.</summary>
    public class ServiceRoot
    {
    }

    /// <summary>Base class of the REST controllers.</summary>
    public abstract class ApiController : ControllerBase
    {
        /// <summary>The request's bearer token without the "Bearer " prefix; empty when there is none.</summary>
        protected string GetJwtToken()
        {
            var header = Request.Headers.Authorization.ToString().Trim();
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                header = header.Substring("Bearer ".Length);
            }

            return header.Trim();
        }
    }

    /// <summary>A controller backed by one data service.</summary>
    public abstract class ModelController<TService> : ApiController
        where TService : IDataService
    {
        protected ModelController(IPlatform platform, IDataServiceRepository repository, ServiceRoot serviceRoot)
        {
            Platform = platform;
            Service = repository.GetService<TService>();
            if (Service == null)
            {
                throw new InvalidOperationException($"Requested service '{typeof(TService).Name}' not found.");
            }
        }

        protected TService Service { get; }

        protected IPlatform Platform { get; }

        protected IActionResult OkOrNotFound<T>(T value, object notFound)
        {
            return value != null ? Ok(value) : NotFound(notFound);
        }
    }
}
