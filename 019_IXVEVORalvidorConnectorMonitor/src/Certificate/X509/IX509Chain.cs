/*
 * The result of building a certificate chain: whether it is valid, plus a status text.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    internal interface IX509Chain
    {
        bool IsValid();

        string Status { get; }
    }
}
