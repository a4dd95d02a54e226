/*
 * Declares checks on X.509 certificate chains: the chain length measured against extra
 * certificates, fetching a chain through a web proxy, validating a built chain, validating again
 * with an extra certificate store, and spotting chain errors that may be correctable.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System.Collections.Generic;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificateChainValidation
    {
        bool ValidateCertificateChainLength(X509Certificate2 certificate, IEnumerable<X509Certificate2> extraStoreCertificates);

        IEnumerable<X509Certificate2> AcquireCertificateChain(X509Certificate2 certificate, IWebProxy proxy);

        bool ValidateCertificateChain(X509Chain chain, IWebProxy proxy);

        ExtraStoreChainValidationResult ValidateCertificateUsingExtraStore(X509Certificate2 certificateToValidate, X509Chain originalCertificateChain, IEnumerable<X509Certificate2> extraStoreCertificates);

        bool IsPossiblyCorrectableChainError(X509Chain chain);
    }
}
