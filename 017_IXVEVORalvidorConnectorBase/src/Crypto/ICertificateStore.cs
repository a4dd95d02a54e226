/*
 * Reports whether a certificate, passed as raw bytes, already exists in a store.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    public interface ICertificateStore
    {
        bool CertificateExistsInStore(byte[] certificateContents);
    }
}
