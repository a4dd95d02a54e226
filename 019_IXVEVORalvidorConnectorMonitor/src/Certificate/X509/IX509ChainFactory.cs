/*
 * Builds an IX509Chain for one given certificate.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    internal interface IX509ChainFactory
    {
        IX509Chain Create(IX509Certificate certificate);
    }
}
