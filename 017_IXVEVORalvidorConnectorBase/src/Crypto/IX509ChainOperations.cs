/*
 * Puts the X509Chain operations used here behind an interface: reading chain elements, chain
 * status and verification flags, and building a chain for a certificate.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.Security.Cryptography.X509Certificates;

    public interface IX509ChainOperations
    {
        X509ChainElementCollection GetChainElements(X509Chain chain);

        X509ChainStatus[] GetChainStatus(X509Chain chain);

        bool Build(X509Chain chain, X509Certificate2 certificate);

        X509VerificationFlags GetVerificationFlags(X509Chain chain);
    }
}
