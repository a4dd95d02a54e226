/*
 * Requests a certificate for a correlation id and returns it as a string.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    public interface ICertificateRequestor
    {
        string RequestCertificate(Guid correlationId);
    }
}
