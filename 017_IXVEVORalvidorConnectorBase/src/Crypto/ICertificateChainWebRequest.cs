/*
 * Fetches the raw bytes at a URI through a given web proxy.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.Net;

    public interface ICertificateChainWebRequest
    {
        byte[] GetUriTargetContent(System.Uri uriTarget, System.Net.IWebProxy proxy);
    }
}
