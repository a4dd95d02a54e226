namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// Defines the server certificate validation interface to validate a digital signature on service connections.
    /// </summary>
    public interface IServerCertificateValidator
    {
        /// <summary>
        /// Returns whether the given certificate has been revoked. A flag is supplied to tell the
        /// routine whether CRL download can be attempted in case the crl file doesn't
        /// exist on the disk
        /// </summary>
        /// <param name="certificateToCheck">A certificate to check CRL</param>
        /// <param name="webProxy">System web proxy settings to access CRL Urls outside the domain (internet)</param>
        /// <returns>returns the certificate revocation result</returns>
        ValidationResult HasCertificateBeenRevoked(X509Certificate certificateToCheck, IWebProxy webProxy);

        /// <summary>
        /// Returns the current status of the connector.
        /// </summary>
        ConnectorStatus Status { get; }
    }
}
