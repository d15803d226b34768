// Stand-in for the vendor platform: certificate store kept in memory.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Common.Security
{
    /// <summary>Keeps added certificates in memory.</summary>
    public class SecurityProvider : ISecurityProvider
    {
        private readonly object _sync = new object();
        private readonly List<X509Certificate2> _certificates = new List<X509Certificate2>();

        /// <summary>Loads the bytes as a certificate (PKCS#12 without password, or DER/PEM); false when they are not one.</summary>
        public bool AddCertificate(byte[] certificate)
        {
            if (certificate == null || certificate.Length == 0)
            {
                return false;
            }
            var loaded = TryLoad(() => X509CertificateLoader.LoadCertificate(certificate))
                ?? TryLoad(() => X509CertificateLoader.LoadPkcs12(certificate, null));
            if (loaded == null)
            {
                return false;
            }
            lock (_sync)
            {
                _certificates.Add(loaded);
            }
            return true;
        }

        private static X509Certificate2 TryLoad(Func<X509Certificate2> load)
        {
            try
            {
                return load();
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
