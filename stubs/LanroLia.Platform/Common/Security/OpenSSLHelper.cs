// Stand-in for the vendor platform: keeps a usable self-signed TLS certificate on disk.
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Common.Security
{
    /// <summary>Checks the platform's TLS certificate file and generates a self-signed one when needed.</summary>
    public static class OpenSSLHelper
    {
        /// <summary>The first non-loopback IPv4 address of an interface that is up, else <see cref="IPAddress.Loopback"/>.</summary>
        public static IPAddress IPAddress
        {
            get
            {
                try
                {
                    var address = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                        .Select(a => a.Address)
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                    return address ?? IPAddress.Loopback;
                }
                catch (NetworkInformationException)
                {
                    return IPAddress.Loopback;
                }
            }
        }

        /// <summary>
        /// Keeps <paramref name="pfxPath"/> when it opens with <paramref name="password"/> and is currently valid;
        /// otherwise writes a new self-signed certificate (RSA 2048, valid 10 years) for the given subject and IP address.
        /// </summary>
        public static void CheckFileCertificateOrGenerateNew(string pfxPath, SSLCertificateParameters parameters,
            IPAddress ipAddress, string password)
        {
            ArgumentException.ThrowIfNullOrEmpty(pfxPath);
            if (IsUsable(pfxPath, password))
            {
                return;
            }
            var directory = Path.GetDirectoryName(Path.GetFullPath(pfxPath));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllBytes(pfxPath, CreateSelfSigned(parameters ?? new SSLCertificateParameters(),
                ipAddress ?? IPAddress, password));
        }

        private static bool IsUsable(string pfxPath, string password)
        {
            if (!File.Exists(pfxPath))
            {
                return false;
            }
            try
            {
                using var certificate = X509CertificateLoader.LoadPkcs12FromFile(pfxPath, password);
                var now = DateTime.Now;
                return certificate.NotAfter > now && certificate.NotBefore <= now;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>A new self-signed certificate for the subject and IP address, as PKCS#12 bytes.</summary>
        internal static byte[] CreateSelfSigned(SSLCertificateParameters parameters, IPAddress ipAddress, string password)
        {
            var subject = new X500DistinguishedNameBuilder();
            if (!string.IsNullOrEmpty(parameters.CommonName))
            {
                subject.AddCommonName(parameters.CommonName);
            }
            if (!string.IsNullOrEmpty(parameters.StateOrProvinceName))
            {
                subject.AddStateOrProvinceName(parameters.StateOrProvinceName);
            }
            if (!string.IsNullOrEmpty(parameters.CountryName))
            {
                subject.AddCountryOrRegion(parameters.CountryName);
            }
            if (!string.IsNullOrEmpty(parameters.EmailAddress))
            {
                subject.AddEmailAddress(parameters.EmailAddress);
            }
            if (!string.IsNullOrEmpty(parameters.OrganizationName))
            {
                subject.AddOrganizationName(parameters.OrganizationName);
            }
            if (!string.IsNullOrEmpty(parameters.OrganizationalUnitName))
            {
                subject.AddOrganizationalUnitName(parameters.OrganizationalUnitName);
            }

            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest(subject.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(ipAddress);
            request.CertificateExtensions.Add(san.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

            var now = DateTimeOffset.Now;
            using var certificate = request.CreateSelfSigned(now.AddDays(-1), now.AddYears(10));
            return certificate.Export(X509ContentType.Pkcs12, password);
        }
    }
}
