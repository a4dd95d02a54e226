namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// Checks the cloud server's certificate against its revocation lists, and keeps the connector
    /// status that the check reported.
    /// </summary>
    public class ServerCertificateValidator : IServerCertificateValidator
    {
        private readonly ICertificateValidator certificateValidator;

        public ServerCertificateValidator(ICertificateValidator certificateValidator)
        {
            this.certificateValidator = certificateValidator;
            this.Status = ConnectorStatus.Offline;
        }

        public ConnectorStatus Status { get; private set; }

        public ValidationResult HasCertificateBeenRevoked(X509Certificate certificateToCheck, IWebProxy webProxy)
        {
            return this.certificateValidator.HasCertificateBeenRevoked(certificateToCheck, webProxy, status => this.Status = status);
        }
    }
}
