// Stand-in for the vendor platform: the ASP.NET Core start-up of a REST interface provider.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Data.Model.Platform;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Common.Log;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace LanroLia.Common.InterfaceProvider.Rest
{
    /// <summary>
    /// ASP.NET Core start-up class of a REST interface provider. The derived class sets
    /// <see cref="_platform"/> and <see cref="_settings"/> and registers its services through the hooks.
    /// </summary>
    public abstract class WebServiceStarter
    {
        private const string DocumentName = "v1";

        private static readonly JsonSerializerOptions _errorJsonOptions = CreateErrorJsonOptions();

        protected IPlatform _platform;
        protected InterfaceProviderRestSettings _settings;
        protected NLog.ILogger _logger;

        protected WebServiceStarter(IConfiguration configuration)
        {
            Configuration = configuration;
            _logger = PlatformLogManager.GetDefaultLogger(GetType().FullName);
        }

        /// <summary>The web host's configuration.</summary>
        protected IConfiguration Configuration { get; }

        /// <summary>Registers the data services.</summary>
        protected abstract void ConfigureDataServices(IServiceCollection services);

        /// <summary>Registers the components the data services use.</summary>
        protected abstract void ConfigureComponents(IServiceCollection services);

        /// <summary>Binds the model mappers.</summary>
        protected abstract void ConfigureModelMappers(ComponentsModelMapper mapper, IServiceCollection services);

        /// <summary>Customizations of the web application; null means the defaults.</summary>
        protected abstract WebConfiguration GetWebConfiguration();

        /// <summary>Adds filters to the API description.</summary>
        protected virtual SwaggerGenOptions SwaggerSetupFilters(SwaggerGenOptions options)
        {
            return options;
        }

        /// <summary>Called by ASP.NET Core: registers the web application's services.</summary>
        public void ConfigureServices(IServiceCollection services)
        {
            var settings = _settings ?? throw new InvalidOperationException("The REST settings are not set.");
            var controllerAssembly = GetType().Assembly;

            services.AddControllers()
                .ConfigureApplicationPartManager(manager => AddAssemblyPart(manager, controllerAssembly))
                .AddJsonOptions(options =>
                {
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
                    options.JsonSerializerOptions.Converters.Add(new ExceptionJsonConverter());
                });

            services.AddSingleton<IPlatform>(_platform);
            services.AddSingleton(settings);
            services.AddSingleton<IDataServiceRepository, DataServiceRepository>();
            services.AddSingleton(GetWebConfiguration() ?? new WebConfiguration());

            var mapper = new ComponentsModelMapper();
            ConfigureModelMappers(mapper, services);
            services.AddSingleton(mapper);
            services.AddSingleton<IModelsMapper>(mapper);

            ConfigureComponents(services);
            ConfigureDataServices(services);

            if (settings.ConfigureIdentity)
            {
                services.AddAuthentication(PlatformTokenAuthenticationHandler.SchemeName)
                    .AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, PlatformTokenAuthenticationHandler>(
                        PlatformTokenAuthenticationHandler.SchemeName, null);
                services.AddAuthorization();
            }

            if (settings.ConfigureCors)
            {
                services.AddCors(options => options.AddDefaultPolicy(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
            }

            if (settings.RedirectToHTTPS)
            {
                services.AddHttpsRedirection(options => options.HttpsPort = settings.API_SSL_port);
            }

            services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc(DocumentName, new OpenApiInfo
                {
                    Title = settings.ProviderApiName,
                    Version = settings.ProviderApiVerStr,
                    Description = settings.ProviderApiDescription
                });

                var xmlFile = GetXmlDocumentationPath(settings);
                if (xmlFile != null)
                {
                    options.IncludeXmlComments(xmlFile);
                }

                SwaggerSetupFilters(options);
            });
        }

        /// <summary>Called by ASP.NET Core: builds the request pipeline.</summary>
        public void Configure(IApplicationBuilder app)
        {
            var settings = _settings;

            if (settings.UseRequestLogging)
            {
                app.Use(async (context, next) =>
                {
                    try
                    {
                        await next();
                    }
                    finally
                    {
                        _logger?.Info($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
                    }
                });
            }

            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception exc) when (!context.Response.HasStarted)
                {
                    var error = Unwrap(exc);
                    _logger?.Error(error, $"{context.Request.Method} {context.Request.Path} failed: {error.Message}");
                    context.Response.Clear();
                    context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                    await context.Response.WriteAsJsonAsync(
                        new ErrorModel { ErrorCode = ErrorModel.ErrorCodeEnum.CommandFailed, Message = error.Message },
                        _errorJsonOptions);
                }
            });

            if (settings.RedirectToHTTPS)
            {
                app.UseHttpsRedirection();
            }

            app.UseRouting();

            if (settings.ConfigureCors)
            {
                app.UseCors();
            }

            if (settings.ConfigureIdentity)
            {
                app.UseAuthentication();
                app.UseAuthorization();
            }

            app.UseSwagger(options => options.RouteTemplate = GetSwaggerRouteTemplate(settings.Swagger?.EndPointPath));

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapControllerRoute("default", "{controller=Home}/{action=Index}");
            });
        }

        private static void AddAssemblyPart(ApplicationPartManager manager, Assembly assembly)
        {
            if (!manager.ApplicationParts.OfType<AssemblyPart>().Any(part => part.Assembly == assembly))
            {
                manager.ApplicationParts.Add(new AssemblyPart(assembly));
            }
        }

        private static string GetXmlDocumentationPath(InterfaceProviderRestSettings settings)
        {
            if (string.IsNullOrEmpty(settings.Swagger?.ApiFileName))
            {
                return null;
            }

            var path = Path.Combine(settings.LocalPath ?? AppContext.BaseDirectory, settings.Swagger.ApiFileName);
            return File.Exists(path) ? path : null;
        }

        /// <summary>"/swagger/v1/swagger.json" gives "swagger/{documentName}/swagger.json".</summary>
        private static string GetSwaggerRouteTemplate(string endPointPath)
        {
            if (string.IsNullOrWhiteSpace(endPointPath))
            {
                return "swagger/{documentName}/swagger.json";
            }

            var segments = endPointPath.Trim().TrimStart('/').Split('/');
            for (var i = 0; i < segments.Length; i++)
            {
                if (segments[i] == DocumentName)
                {
                    segments[i] = "{documentName}";
                }
            }

            return string.Join("/", segments);
        }

        private static Exception Unwrap(Exception exc)
        {
            while ((exc is AggregateException || exc is TargetInvocationException) && exc.InnerException != null)
            {
                exc = exc.InnerException;
            }

            return exc;
        }

        private static JsonSerializerOptions CreateErrorJsonOptions()
        {
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }
    }
}
