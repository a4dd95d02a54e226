using System;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Builds a CSR and stores its key pair so that the signed certificate can later be installed
    /// with its private key.
    /// </summary>
    internal class CertificateRequestor: ICertificateRequestor
    {

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(CertificateRequestor));
        private readonly ICertificateSigningRequestBuilder itsCsrBuilder;
        private readonly IKeyRepository itsKeyRepository;

        public CertificateRequestor(ICertificateSigningRequestBuilder csrBuilder, IKeyRepository keyRepository)
        {
            itsCsrBuilder = csrBuilder;
            itsKeyRepository = keyRepository;
        }

        /// <summary>
        /// Requests a certificate.
        /// </summary>
        /// <param name="correlationId">The correlation id.</param>
        /// <returns>A base 64 CSR string.</returns>
        public string RequestCertificate(Guid correlationId)
        {
            var csr = this.itsCsrBuilder.Build();
            var msg = "source=CertificateRequestor, request=RequestCertificate, correlationid=" + correlationId + ", message=Failed to build CSR for certificate request to connector";

            if (csr == null)
            {
                Tracer.ErrorMsg(msg);
                throw new CsrCreationException(msg);
            }

            // The key pair must be saved before the CSR leaves this method, because installation
            // reads it back by public key.
            itsKeyRepository.SaveKeyPair(csr.KeyParameters, correlationId.ToString());

            Tracer.InfoMsg("source=CertificateRequestor, request=RequestCertificate, correlationid=" + correlationId + ", message=A csr was generated.");
            return csr.ToString();
        }

    }
}
