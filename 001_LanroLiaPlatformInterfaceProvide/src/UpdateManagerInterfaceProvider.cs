/*
 * Hosts the UpdateManager management REST API as a platform interface provider. LoadSettings
 * builds the REST settings from the built-in defaults in the nested Settings class, overrides
 * network values from the SiteSettings:NetworkSettings configuration section, then publishes the
 * platform and settings through the UpdateManagerSharedDataProvider singleton. ConfigureAspCore
 * points the web host at UpdateManagerWebServiceConfigurator, whose constructor reads that
 * singleton, so LoadSettings must have run before the host builds its startup class.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using LanroLia.Common;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.InterfaceProvider.Rest;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.Log;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Common;
using LanroLia.Utils;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager
{
    /// <summary>Implements management API interface provider based on Rest protocol for the UpdateManager module.</summary>
    public class UpdateManagerInterfaceProvider : InterfaceProviderRest
    {
        /// <summary>Provider's unique identifier</summary>
        public const string ProviderUid = "A2C21C60-AAAA-4482-BB6D-6C3F9E831AC2";

        /// <summary>Provider type</summary>
        public const string ProviderType = "LanroLia.Platform.InterfaceProvider.UpdateManager";

        /// <summary>Provider name</summary>
        public const string ProviderName = "UpdateManagerInterfaceProvider";

        /// <summary>Provider description</summary>
        public const string ProviderDescription = "Rest provider for Update Manager";

        private const string ManagementPluginName = "UpdateManagerManagementPlugin";

        /// <summary>
        /// Identity and description come from the public constants above; the logger is named after
        /// this type's full name.
        /// </summary>
        public UpdateManagerInterfaceProvider()
            : base(new ComponentInfo(ProviderUid, ProviderType, ProviderName, ProviderDescription, true))
        {
            // Set logger to provider instance
            Logger = PlatformLogManager.GetDefaultLogger(this.GetType().FullName);
        }

        /// <inheritdoc/>
        protected override IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings)
        {
            // Service, component and mapper setup all lives in
            // UpdateManagerWebServiceConfigurator.
            return webHost.UseStartup<UpdateManagerWebServiceConfigurator>();
        }

        /// <inheritdoc/>
        protected override InterfaceProviderRestSettings LoadSettings(IPlatform platform)
        {
            // Defaults come first: HTTP on port 9000, HTTPS on 9001, no HTTPS redirect, and
            // identity, CORS and request logging on. Site configuration may later override the
            // ports and HTTPS flags.
            var restSettings = new InterfaceProviderRestSettings
            {
                API_port = Settings.DefaultApiPort,
                API_SSL_port = Settings.DefaultApiSslPort,
                ProviderVerStr = Settings.ProviderVerStr,
                ProviderApiVerStr = Settings.Api.VerStr,
                ProviderApiName = Settings.Api.ProductName,
                ProviderApiDescription = Settings.Api.Description,
                ProviderTermsOfService = Settings.Api.TermsOfService,
                LocalPath = Settings.GetLocalPath(),

                RedirectToHTTPS = false,
                ConfigureIdentity = true,
                ConfigureCors = true,
                UseRequestLogging = true,
                Swagger = new SwaggerSettings
                {
                    ApiFileName = Settings.Swagger.ApiFileName,
                    EndPointPath = Settings.Swagger.EndPointPath,
                    EndpointDescription = Settings.Swagger.EndpointDescription
                }
            };

            // Site configuration overrides the defaults in place, on the same object that is
            // published and returned below.
            ReInitializeSiteSettings(platform, restSettings);

            // Published for UpdateManagerWebServiceConfigurator and the GetApiPort extension,
            // which read these values through the singleton rather than through dependency
            // injection.
            UpdateManagerSharedDataProvider sharedDataProvider = Singleton<UpdateManagerSharedDataProvider>.Instance;
            sharedDataProvider.Platform = platform;
            sharedDataProvider.Settings = restSettings;

            return restSettings;
        }

        private void ReInitializeSiteSettings(IPlatform platform, InterfaceProviderRestSettings settings)
        {
            // Keys are read under SiteSettings:NetworkSettings, for example
            // SiteSettings:NetworkSettings:API_port.
            var siteConfig = platform.Parameters.AppConfig.GetSection(SiteConfigConstants.SiteSettingsSection);
            var networkSettings = siteConfig.GetSection(SiteConfigConstants.NetworkSettingsSection);
            // When the section is absent, nothing here runs and the LoadSettings defaults stand.
            if (networkSettings.Exists())
                try
                {
                    {
                        // A missing or zero port keeps the default: API_port 8080 gives 8080,
                        // while API_port 0 or no key keeps 9000.
                        var value = networkSettings.GetValue<int?>(SiteConfigConstants.NetworkSettings.API_port);
                        if (value != null && value != 0) settings.API_port = (int) value;
                    }
                    {
                        var value = networkSettings.GetValue<int?>(SiteConfigConstants.NetworkSettings.API_SSL_port);
                        if (value != null && value != 0) settings.API_SSL_port = (int) value;
                    }
                    // GetValue<bool> yields false for a missing key, so once the section exists
                    // these flags are off unless set explicitly.
                    settings.UseLocalhost = networkSettings.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseLocalhost);
                    settings.AuthorizeLocalhost = networkSettings.GetValue<bool>(SiteConfigConstants.NetworkSettings.AuthorizeLocalhost);

                    settings.UseHttps = networkSettings.GetValue<bool>(SiteConfigConstants.NetworkSettings.UseHttps);
                    // RedirectToHTTPS is read only when UseHttps is true; otherwise it is forced
                    // off, whatever the configuration says.
                    if (settings.UseHttps)
                        settings.RedirectToHTTPS = networkSettings.GetValue<bool>(SiteConfigConstants.NetworkSettings.RedirectToHTTPS);
                    else
                        settings.RedirectToHTTPS = false;
                }
                catch (Exception exp)
                {
                    // A value that cannot be converted, such as API_port "abc", throws inside the
                    // try block. Keys read before it keep their new values, later ones keep the
                    // defaults, and startup continues.
                    Logger.Error($"Update settings error: {exp.Message}");
                }
        }

        /// <summary>
        /// Built-in defaults and API description texts that LoadSettings copies into the REST
        /// settings.
        /// </summary>
        internal class Settings
        {
            /// <summary>Default port for API http requests.</summary>
            public const int DefaultApiPort = 9000;

            /// <summary>Default port for API https requests.</summary>
            public const int DefaultApiSslPort = 9001;

            /// <summary>Provider public name.</summary>
            public const string ProviderPublicName = "UpdateManager management Rest";

            /// <summary>Provider company name.</summary>
            public const string ProviderCompanyName = "Example Vendor";

            /// <summary>Provider company email address.</summary>
            public const string ProviderCompanyEmail = "";

            /// <summary>Provider company website.</summary>
            public const string ProviderCompanyUrl = "";

            /// <summary>Provider version string.</summary>
            public const string ProviderVerStr = "v0.1.1";

            internal class Api
            {
                public const string ProductName = "UpdateManager management Rest API";
                public const string VerStr = "v0.1.1";
                public const string Description = "Rest endpoint for Update Manager";
                public const string TermsOfService = "None";
            }

            internal class Swagger
            {
                /// <summary>Api definition(xml) file name.</summary>
                public const string ApiFileName = "UpdateManagerApi.xml";

                /// <summary>Path to endpoint of Api definition file.</summary>
                public const string EndPointPath = "/swagger/v1/swagger.json";

                /// <summary>Api documentation description shown in swagger UI.</summary>
                public const string EndpointDescription = "UpdateManager management Rest API v0.1.1";
            }

            /// <summary>
            /// Returns the directory holding the executing assembly. CodeBase is a file URI, and
            /// Uri.LocalPath turns it into a file system path before the file name is stripped.
            /// </summary>
            internal static string GetLocalPath() =>
            Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        }

        /// <summary>
        /// Configuration section and key names read by ReInitializeSiteSettings; they combine into
        /// paths such as SiteSettings:NetworkSettings:UseHttps.
        /// </summary>
        private class SiteConfigConstants
        {
            /// <summary>SiteSettings section.</summary>
            public const string SiteSettingsSection = "SiteSettings";

            /// <summary>Network settings section.</summary>
            public const string NetworkSettingsSection = "NetworkSettings";

            public class NetworkSettings
            {
                /// <summary>API port setting name.</summary>
                public const string API_port = "API_port";

                /// <summary>API SSL port setting name.</summary>
                public const string API_SSL_port = "API_SSL_port";

                /// <summary>Redirect to HTTPS setting name.</summary>
                public const string RedirectToHTTPS = "RedirectToHTTPS";

                /// <summary>Use https setting name.</summary>
                public const string UseHttps = "UseHttps";

                /// <summary>Use localhost setting name.</summary>
                public const string UseLocalhost = "UseLocalhost";

                /// <summary>Authorize localhost setting name.</summary>
                public const string AuthorizeLocalhost = "AuthorizeLocalhost";
            }
        }
    }
}
