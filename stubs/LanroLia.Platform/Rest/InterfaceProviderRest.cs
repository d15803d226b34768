// Stand-in for the vendor platform: base class of REST interface providers.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using LanroLia.Common.ComponentModel;
using LanroLia.Common.ComponentModel.InterfaceProvider;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Common.Log;
using LanroLia.Common.Security;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace LanroLia.Common.InterfaceProvider.Rest
{
    /// <summary>
    /// An interface provider that serves the platform over HTTP with ASP.NET Core (Kestrel).
    /// </summary>
    public abstract class InterfaceProviderRest : IInterfaceProvider
    {
        private readonly object _sync = new object();
        private IHost _host;

        protected InterfaceProviderRest(ComponentInfo info)
        {
            Info = info;
            Logger = PlatformLogManager.GetDefaultLogger(GetType().FullName);
        }

        public NLog.ILogger Logger { get; protected set; }

        public ComponentInfo Info { get; }

        /// <summary>Reads the provider's settings; called once per start.</summary>
        protected abstract InterfaceProviderRestSettings LoadSettings(IPlatform platform);

        /// <summary>Sets up the web application (usually its start-up class).</summary>
        protected abstract IWebHostBuilder ConfigureAspCore(IWebHostBuilder webHost, InterfaceProviderRestSettings settings);

        /// <summary>Starts listening; throws when the web host cannot start.</summary>
        public void Start(IPlatform platform)
        {
            lock (_sync)
            {
                if (_host != null)
                {
                    return;
                }

                var settings = LoadSettings(platform) ?? throw new InvalidOperationException("The provider returned no settings.");
                var host = new HostBuilder()
                    .ConfigureLogging(logging => logging
                        .ClearProviders()
                        .AddConsole()
                        .SetMinimumLevel(LogLevel.Warning)
                        .AddFilter("Microsoft.AspNetCore.DataProtection", LogLevel.Error))
                    .ConfigureWebHost(web =>
                    {
                        web.UseKestrel(kestrel => ConfigureKestrel(kestrel, settings));
                        ConfigureAspCore(web, settings);
                    })
                    .Build();

                try
                {
                    host.Start();
                }
                catch (Exception exc)
                {
                    Logger?.Error(exc, $"{Info?.Name} failed to start: {exc.Message}");
                    host.Dispose();
                    throw;
                }

                _host = host;
                Logger?.Info($"{Info?.Name} listens on port {settings.API_port}" + (settings.UseHttps ? $" and TLS port {settings.API_SSL_port}" : string.Empty));
            }
        }

        /// <summary>Stops listening.</summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (_host == null)
                {
                    return;
                }

                try
                {
                    _host.StopAsync().Wait();
                }
                finally
                {
                    _host.Dispose();
                    _host = null;
                }

                Logger?.Info($"{Info?.Name} stopped.");
            }
        }

        private static void ConfigureKestrel(Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions kestrel, InterfaceProviderRestSettings settings)
        {
            var address = settings.UseLocalhost ? IPAddress.Loopback : IPAddress.Any;
            kestrel.Listen(address, settings.API_port);

            if (settings.UseHttps)
            {
                var certificate = CreateSelfSignedCertificate();
                kestrel.Listen(address, settings.API_SSL_port, listen => listen.UseHttps(certificate));
            }
        }

        /// <summary>A self-signed certificate for "localhost", kept in memory only.</summary>
        private static X509Certificate2 CreateSelfSignedCertificate()
        {
            var pfx = OpenSSLHelper.CreateSelfSigned(new SSLCertificateParameters { CommonName = "localhost" }, IPAddress.Loopback, null);
            return X509CertificateLoader.LoadPkcs12(pfx, null);
        }
    }
}
