/*
 * Certificate holds the signed certificate as PEM text.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class CertificateRequest: CorrelatedStatusData
    {
        public string Certificate { get; set; }
    }
}
