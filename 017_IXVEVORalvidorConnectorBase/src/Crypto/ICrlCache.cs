/*
 * Caches certificate revocation lists under string keys; adding one returns a bool result.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICrlCache
    {
        bool AddCrl(string key, X509CertificateRevocationList crl);

        X509CertificateRevocationList GetCrl(string key);
    }
}
