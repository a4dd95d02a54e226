/*
 * Asks whether a server certificate has been revoked, with a web proxy passed alongside it.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public interface IServerCertificateValidator
    {
        bool HasCertificateBeenRevoked(X509Certificate certificateToCheck, IWebProxy webProxy);
    }
}
