/*
 * Declares helpers that read an X.509 certificate: URIs for downloading its issuer over HTTP,
 * revocation-list URIs, whether it is a root authority, its name and serial number as strings, and
 * its chain length given extra certificates.
 */
namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificateExtensions
    {
        IEnumerable<System.Uri> GetIssuerCertificateHttpAcquisitionUris(X509Certificate2 certificate);

        IEnumerable<System.Uri> GetCertificateRevocationListUris(X509Certificate2 certificate);

        bool IsRootCertificateAuthorityCertificate(X509Certificate2 certificate);

        string GetCertificateName(X509Certificate2 certificate);

        string GetCertificateSerialNumber(X509Certificate2 certificate);

        string GetCertificateNameAndSerialNumber(X509Certificate2 certificate);

        int GetCertificateChainLength(X509Certificate2 certificate, IEnumerable<X509Certificate2> extraStoreCertificates);
    }
}
