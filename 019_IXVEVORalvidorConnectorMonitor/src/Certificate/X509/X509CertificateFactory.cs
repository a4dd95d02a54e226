using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    /// <summary>
    /// Creates certificate wrappers from store certificates, DER bytes or PEM text.
    /// </summary>
    internal class X509CertificateFactory : IX509CertificateFactory
    {
        public IX509Certificate Create(X509Certificate2 x509)
        {
            return new X509CertificateWrapper(x509);
        }

        /// <summary>
        /// Creates the specified DER certificate.
        /// </summary>
        /// <param name="derEncodedCertificate">The DER certificate.</param>
        public IX509Certificate CreateFromBytes(byte[] derEncodedCertificate)
        {
            return new X509CertificateWrapper(derEncodedCertificate);
        }

        /// <summary>
        /// Creates the specified PEM certificate.
        /// </summary>
        /// <param name="pemEncodedCertificate">The PEM certificate.</param>
        public IX509Certificate CreateFromPem(string pemEncodedCertificate)
        {
            return new X509CertificateWrapper(pemEncodedCertificate);
        }

        /// <summary>
        /// Creates the specified PEM certificate with its private key.
        /// </summary>
        /// <param name="pemEncodedCertificate">The PEM certificate.</param>
        /// <param name="privateKeyParameters">The private key parameters.</param>
        public IX509Certificate CreateFromPemAndPrivateKey(string pemEncodedCertificate, string privateKeyParameters)
        {
            return new X509CertificateWrapper(pemEncodedCertificate, privateKeyParameters);
        }
    }
}
