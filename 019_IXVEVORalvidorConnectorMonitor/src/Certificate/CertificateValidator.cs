using System;
using System.Globalization;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Reports whether the connector certificate is present, within its validity period and chains
    /// to a trusted root.
    /// </summary>
    internal class CertificateValidator : ICertificateValidator
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CertificateValidator));
        /// <summary>
        /// Must render the subject exactly as the certificate's distinguished name does, since
        /// GetInstalledJamcCertificate compares the whole string.
        /// </summary>
        private const string JamcSubjectFormat = "CN={0}, OU=" + CertificateSigningRequest.OrganizationUnit + ", O=" + CertificateSigningRequest.Organization + ", C=" + CertificateSigningRequest.Country;
        private readonly IX509CertificateFactory itsCertificateFactory;
        private readonly ICertificateStore itsCertificateStore;
        private readonly IX509ChainFactory itsChainFactory;
        private readonly string itsCommonName;

        public CertificateValidator(
            IX509CertificateFactory certificateFactory,
            ICertificateStore certificateStore,
            IX509ChainFactory chainFactory,
            ICommonNameResolver commonNameResolver)
        {
            itsCertificateFactory = certificateFactory;
            itsCertificateStore = certificateStore;
            itsChainFactory = chainFactory;
            // Resolved once, so host or domain name changes after construction are not seen until
            // a new instance exists.
            itsCommonName = commonNameResolver.Resolve();
        }

        /// <summary>
        ///     Gets the thumbprint of the Local Machine certificate with the "IXVEVO Jetadvantage Management Connector" Organizational
        ///     Unit.
        /// </summary>
        /// <returns>The thumbprint of the Local Machine certificate.</returns>
        public string RetrieveInstalledCertificateThumbprint()
        {
            var certificate = GetInstalledJamcCertificate();

            if (certificate == null)
            {
                return TraceThumbprintResult(string.Empty);
            }

            return TraceThumbprintResult(certificate.Thumbprint);
        }

        /// <summary>
        ///     Validates the installed certificate
        /// </summary>
        /// <returns>The state of the installed certificate.</returns>
        public CertificateState ValidateInstalledCertificate(Guid correlationId)
        {
            var cert = GetInstalledJamcCertificate();

            if (cert == null)
            {
                return CertificateState.DoesNotExist;
            }

            // A certificate without its private key cannot serve TLS, so it is reported as invalid
            // instead of being checked further.
            if (!cert.HasPrivateKey)
            {
                return CertificateState.Invalid;
            }

            return Validate(cert);
        }

        /// <summary>
        ///     Validates the provided X509 certificate
        /// </summary>
        /// <param name="correlationId"></param>
        /// <param name="pemCertificate">The pem formatted certificate to validate.</param>
        /// <returns>The state of the provided certificate.</returns>
        public CertificateState ValidateCertificate(Guid correlationId, string pemCertificate)
        {
            try
            {
                return Validate(itsCertificateFactory.CreateFromPem(pemCertificate));
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("source=CertficateValidator, request=ValidateCertificate, correlationId=" + correlationId + ", message=The passed PEM certificate argument is not a certificate, error=" + e.Message);
            }

            return CertificateState.Invalid;
        }

        /// <summary>
        ///     Gets the installed JAMC certificate from the local certificate store.
        /// </summary>
        /// <returns></returns>
        private IX509Certificate GetInstalledJamcCertificate()
        {
            return itsCertificateStore.FindCertificateInLocalMachinePersonalStore(
                cert => cert.SubjectName.Name != null &&
                        cert.SubjectName.Name.Equals(string.Format(CultureInfo.InvariantCulture, JamcSubjectFormat, itsCommonName)));
        }

        private static string TraceThumbprintResult(string result)
        {
            var message = "source=CertficateValidator, request=TraceThumbprintResult, message=" + (string.IsNullOrEmpty(result)
                ? "A certficate is not installed.  Returning an empty thumbprint."
                : "Retrieved the thumbprint of the installed certificate.");

            Tracer.InfoMsg(message);

            return result;
        }

        private CertificateState Validate(IX509Certificate certificate)
        {
            if (!IsActive(certificate) || !HasValidChain(certificate))
            {
                return CertificateState.Invalid;
            }

            return CertificateState.Valid;
        }

        private static bool IsActive(IX509Certificate certificate)
        {
            var utcNow = DateTime.UtcNow;
            // Both bounds are inclusive, and both dates are compared in UTC.
            return utcNow <= certificate.NotAfter.ToUniversalTime() && utcNow >= certificate.NotBefore.ToUniversalTime();
        }

        private bool HasValidChain(IX509Certificate certificate)
        {
            // If it can build a valid chain, then the certificate will know its trusted root.
            var chain = itsChainFactory.Create(certificate);

            return chain.IsValid();
        }
    }
}
