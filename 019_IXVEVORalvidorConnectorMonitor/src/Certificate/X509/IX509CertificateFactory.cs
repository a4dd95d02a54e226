/*
 * Creates IX509Certificate instances in four ways: from DER bytes, from an existing
 * X509Certificate2, from a PEM string, or from a PEM string paired with private key parameters
 * given as a string.
 */
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    public interface IX509CertificateFactory
    {
        IX509Certificate CreateFromBytes(byte[] derEncodedCertificate);

        IX509Certificate Create(X509Certificate2 x509);

        IX509Certificate CreateFromPem(string pemEncodedCertificate);

        IX509Certificate CreateFromPemAndPrivateKey(string pemEncodedCertificate, string privateKeyParameters);
    }
}
