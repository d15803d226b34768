// Stand-in for the vendor platform: settings of a REST interface provider.
namespace LanroLia.Common.InterfaceProvider.Rest.Configuration
{
    /// <summary>How a REST interface provider listens and what its web application enables.</summary>
    public class InterfaceProviderRestSettings
    {
        public int API_port { get; set; }
        public int API_SSL_port { get; set; }
        public string ProviderVerStr { get; set; }
        public string ProviderApiVerStr { get; set; }
        public string ProviderApiName { get; set; }
        public string ProviderApiDescription { get; set; }
        public string ProviderTermsOfService { get; set; }

        /// <summary>Directory holding the provider's files (the API XML documentation).</summary>
        public string LocalPath { get; set; }

        public bool RedirectToHTTPS { get; set; }
        public bool ConfigureIdentity { get; set; }
        public bool ConfigureCors { get; set; }
        public bool UseRequestLogging { get; set; }

        /// <summary>Listen on the loopback address only.</summary>
        public bool UseLocalhost { get; set; }

        /// <summary>Local requests need authentication too.</summary>
        public bool AuthorizeLocalhost { get; set; }

        /// <summary>Also listen with TLS on <see cref="API_SSL_port"/>.</summary>
        public bool UseHttps { get; set; }

        public SwaggerSettings Swagger { get; set; }
    }

    /// <summary>Where the API description is served.</summary>
    public class SwaggerSettings
    {
        /// <summary>Name of the XML documentation file in the provider's directory.</summary>
        public string ApiFileName { get; set; }

        /// <summary>Path of the API description, for example "/swagger/v1/swagger.json".</summary>
        public string EndPointPath { get; set; }

        public string EndpointDescription { get; set; }
    }

    /// <summary>Customizations of the web application; none exist yet.</summary>
    public class WebConfiguration
    {
    }
}
