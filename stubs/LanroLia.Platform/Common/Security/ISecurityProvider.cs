// Stand-in for the vendor platform: certificate store contract.
namespace LanroLia.Common.Security
{
    /// <summary>Accepts certificates for the platform.</summary>
    public interface ISecurityProvider
    {
        bool AddCertificate(byte[] certificate);
    }
}
