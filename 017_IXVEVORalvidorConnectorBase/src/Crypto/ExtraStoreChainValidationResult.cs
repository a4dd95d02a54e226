/*
 * Holds a certificate validity flag together with the X509Chain for that validation result.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.Security.Cryptography.X509Certificates;

    public class ExtraStoreChainValidationResult
    {
        public bool IsCertificateValid { get; set; }

        public X509Chain ValidationChain { get; set; }
    }
}
