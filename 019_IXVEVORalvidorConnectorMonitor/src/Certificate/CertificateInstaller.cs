using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Installs or removes the connector's signed certificate, pairing it with the private key
    /// saved when its CSR was made.
    /// </summary>
    internal class CertificateInstaller: ICertificateInstaller
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CertificateInstaller));

        private readonly ICertificateStore itsCertificateStore;
        private readonly IKeyRepository itsKeyRepository;

        public CertificateInstaller(ICertificateStore certificateStore, IKeyRepository keyRepository)
        {
            itsCertificateStore = certificateStore;
            itsKeyRepository = keyRepository;
        }

        /// <summary>
        /// Installs the signed certificate into the Local Machine Personal store.
        /// </summary>
        /// <param name="certificate">The signed certificate.</param>
        /// <param name="correlationId">The correlation id associated with the CSR request that resulted in the signed certificate.</param>
        /// <returns>The result of installing the certificate.</returns>
        public bool TryInstall(IX509Certificate certificate, Guid correlationId)
        {
            // The private key is found by the certificate's public key, so a certificate signed
            // for some other key yields null here.
            var keyParams = this.GetKeyParams(certificate, correlationId);
            if (keyParams == null)
            {
                Tracer.ErrorMsg("source=CertificateInstaller, request=TryInstall, correlationid=" + correlationId + ", message=Failed to retrieve certificate information required for successful installation.");
                return false;
            }

            if (itsCertificateStore.InstallCertificateInLocalMachinePersonalStore(certificate, keyParams))
            {
                return true;
            }

            Tracer.ErrorMsg("source=CertificateInstaller, request=TryInstall, correlationid=" + correlationId + ", message=Failed to install certificate into the local machine store.");
            return false;
        }

        /// <summary>
        /// Uninstalls the JAMC signed certificate from the Local Machine Personal store.
        /// </summary>
        /// <param name="correlationId">The correlation ID of associated with the installed certificate.</param>
        /// <returns>True if the certificate was uninstalled, otherwise false.</returns>
        public bool Uninstall(Guid correlationId)
        {
            var result = true;
            // Any Personal store certificate whose subject holds this organization's OU, O and C
            // counts, whatever its common name.
            var certificate = itsCertificateStore.FindCertificateInLocalMachinePersonalStore(MatchHpSignedPersonalCertificate);

            // A missing certificate still counts as uninstalled, so the method returns true.
            if (certificate != null)
            {
                result = itsCertificateStore.DeleteCertificateFromLocalMachinePersonalStore(MatchHpSignedPersonalCertificate);
            }
            return result;
        }

        /// <summary>
        /// Returns the private key XML stored under the certificate's public modulus and exponent,
        /// or whatever the repository returns when none was saved.
        /// </summary>
        private string GetKeyParams(IX509Certificate certificate, Guid correlationId)
        {
            var x509 = new X509Certificate2(certificate.ToRawData());
            var publicKey = ((RSA)x509.PublicKey.Key).ExportParameters(false);
            return itsKeyRepository.ReadKeyPair(publicKey, correlationId.ToString());
        }
        /// <summary>
        /// Matches on a substring of the subject, so the order OU, O, C must match how the subject
        /// is rendered.
        /// </summary>
        private static bool MatchHpSignedPersonalCertificate(X509Certificate2 certificate)
        {
            return
                certificate.Subject.Contains(
                    $@"OU={CertificateSigningRequest.OrganizationUnit}, O={CertificateSigningRequest.Organization}, C={CertificateSigningRequest.Country}");
        }
    }
}
