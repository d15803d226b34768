// Stand-in for the vendor platform: subject fields of a generated TLS certificate.
namespace LanroLia.Common.Security
{
    /// <summary>Subject fields of a generated TLS certificate.</summary>
    public class SSLCertificateParameters
    {
        public string CommonName { get; set; }
        public string StateOrProvinceName { get; set; }
        public string CountryName { get; set; }
        public string EmailAddress { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationalUnitName { get; set; }
    }
}
