/*
 * Stores and fetches certificate revocation lists by string key; AddCrl returns a bool.
 */
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public interface ICrlCache
    {
        bool AddCrl(string key, X509CertificateRevocationList crl);

        X509CertificateRevocationList GetCrl(string key);
    }
}
