namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// The possible states for certificate revocation validation
    /// </summary>
    public enum CertificateValidationStatus
    {
        /// <summary>
        /// At least one of the parameter objects is null
        /// </summary>
        NullCertificateToValidate,

        /// <summary>
        /// Input file name does not exist to ValidateFileDigitalSignature
        /// </summary>
        NonexistentFileToValidate,

        /// <summary>
        /// The common name of the signer certificate does not match the expected string
        /// </summary>
        SignerCommonNameMismatch,

        /// <summary>
        /// The certificate chain is null
        /// </summary>
        NullCertificateChain,

        /// <summary>
        /// The request could not be cast to an HttpWebRequest
        /// </summary>
        InvalidHttpWebRequestTypecast,

        /// <summary>
        /// Generic network or resource issue, unable to verify at this time
        /// </summary>
        SslPolicyError,

        /// <summary>
        /// Might be because of certificate revokation status check failure
        /// </summary>
        ChainValidationError,

        /// <summary>
        /// An OID set contained in the certificate chain is malformed
        /// </summary>
        CryptographicException,

        /// <summary>
        /// The certificate checking environment variable is disabled
        /// </summary>
        CertificateCheckingDisabled,

        /// <summary>
        /// The certificate chain length is invalid
        /// </summary>
        InvalidCertificateChainLength,

        /// <summary>
        /// The certificate name could not be found in the local Trusted Publhers store
        /// </summary>
        CertificateNotInStore,

        /// <summary>
        /// Revocation check failed for some reason (e.g. URL to CRL was invalid)
        /// </summary>
        CertificateRevocationError,

        /// <summary>
        /// The certificate was valid
        /// </summary>
        ValidCertificate
    }
}
