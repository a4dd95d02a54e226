namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Gathers the host name, the IP addresses and a fresh key pair into a new CSR.
    /// </summary>
    internal sealed class CertificateSigningRequestBuilder : ICertificateSigningRequestBuilder
    {
        private readonly IKeyProvider itsKeyProvider;
        private readonly ICommonNameResolver itsCommonNameResolver;
        private readonly ISubjectAlternativeNamesResolver itsSubjectAlternativeNamesResolver;
        
        public CertificateSigningRequestBuilder(
            IKeyProvider keyProvider,
            ICommonNameResolver commonNameResolver,
            ISubjectAlternativeNamesResolver subjectAlternativeNamesResolver)
        {
            itsKeyProvider = keyProvider;
            itsCommonNameResolver = commonNameResolver;
            itsSubjectAlternativeNamesResolver = subjectAlternativeNamesResolver;
        }

        public CertificateSigningRequest Build()
        {
            var commonName = itsCommonNameResolver.Resolve();
            var subjectAlternativeNames = itsSubjectAlternativeNamesResolver.Resolve();
            // Every call creates a new key pair, so each request carries a distinct key.
            return new CertificateSigningRequest(commonName, itsKeyProvider.GenerateRsaKeyPair(), subjectAlternativeNames);
        }
    }
}
