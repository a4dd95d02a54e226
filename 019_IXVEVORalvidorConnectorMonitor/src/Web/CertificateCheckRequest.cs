/*
 * Correlation id and status for a certificate check, nothing more.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class CertificateCheckRequest: CorrelatedStatusData
    {
    }
}
