namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Defines the Connector Proxy Interface.
    /// </summary>
    public interface ICertificateValidator
    {
        /// <summary>
        /// Returns whether the given certificate has been revoked. The check is performed without using
        /// any OCSP, timeout retry stuffs everytime.
        /// </summary>
        /// <param name="certificateToCheck">An X509Certificate object to check revocation</param>
        /// <param name="webProxy">A IWebProxy object required for CRL download. Can be null for CRL download</param>
        /// <param name="setConnectorStatusDelegate">Delegate to hold status message information</param>
        /// <returns>Returns the certificate revocation result as a ValidationResult object</returns>
        ValidationResult HasCertificateBeenRevoked(X509Certificate certificateToCheck, IWebProxy webProxy, SetConnectorStatus setConnectorStatusDelegate);

        /// <summary>
        /// Returns whether the given cert has been revoked. The check is performed without using
        /// any OCSP, timeout retry, or set revocation mode. It is done everytime.
        /// </summary>
        /// <param name="certificateToCheck">A certificate to check CRL</param>
        /// <param name="webProxy">A IWebProxy object required for CRL download. Can be null for CRL download</param>
        /// <param name="setConnectorStatusDelegate">Delegate to hold status message information</param>
        /// <returns>Returns the certificate revocation result as a ValidationResult object</returns>
        ValidationResult HasCertificateBeenRevoked(X509Certificate2 certificateToCheck, IWebProxy webProxy, SetConnectorStatus setConnectorStatusDelegate);
    }
}
