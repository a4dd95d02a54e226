/*
 * Produces a CertificateSigningRequest from a parameterless Build call.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface ICertificateSigningRequestBuilder
    {
        CertificateSigningRequest Build();
    }
}
