/*
 * Returns the installed certificate's thumbprint and rates either the installed certificate or a
 * PEM string as a CertificateState.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    public interface ICertificateValidator
    {
        string RetrieveInstalledCertificateThumbprint();

        CertificateState ValidateInstalledCertificate(Guid correlationId);

        CertificateState ValidateCertificate(Guid correlationId, string pemCertificate);
    }
}
