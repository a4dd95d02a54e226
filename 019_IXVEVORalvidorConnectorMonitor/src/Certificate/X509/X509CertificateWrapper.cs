/*
 * Wraps an X509Certificate2 behind IX509Certificate. It can be built from an existing certificate,
 * from DER bytes, or from PEM text, optionally with an RSA private key given as XML. The
 * properties pass straight through to the wrapped certificate. ToString exports the certificate as
 * Base64, and two wrappers are equal when their certificate hash strings match.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    internal class X509CertificateWrapper : IX509Certificate
    {
        private const string CertBeginHeader = "-----BEGIN CERTIFICATE-----";
        private const string CertEndFooter = "-----END CERTIFICATE-----";

        /// <summary>
        /// Set only in the constructors; the key constructor later changes its PrivateKey but never
        /// replaces the instance.
        /// </summary>
        readonly System.Security.Cryptography.X509Certificates.X509Certificate2 itsX509;


        public X509CertificateWrapper(X509Certificate2 x509)
        {
            itsX509 = x509;
        }

        public X509CertificateWrapper(byte[] derEncodedX509Bytes)
        {
            itsX509 = new X509Certificate2(derEncodedX509Bytes);
        }

        public X509CertificateWrapper(string pemEncodedCertificate)
        {
            // The BEGIN/END markers must be stripped first because their dashes are not Base64 and
            // would make the decode fail. Text without markers, such as the output of ToString,
            // decodes as is. Built by the constructor: Mono refuses Import on an existing instance.
            itsX509 = new X509Certificate2(Convert.FromBase64String(NormalizePem(pemEncodedCertificate)));
        }

        /// <summary>
        /// Chaining runs the PEM constructor first, so itsX509 already exists when the key is
        /// attached; privateKeyParameters must be in the XML format that RSA.FromXmlString reads.
        /// </summary>
        public X509CertificateWrapper(string pemEncodedCertificate, string privateKeyParameters) : this(pemEncodedCertificate)
        {
            var key = RSA.Create();
            key.FromXmlString(privateKeyParameters);
            itsX509.PrivateKey = key;
        }

        public bool HasPrivateKey
        {
            get { return itsX509.HasPrivateKey; }
        }

        public string Issuer
        {
            get { return itsX509.IssuerName.Name; }
        }

        public DateTime NotBefore
        {
            get { return itsX509.NotBefore; }
        }

        public DateTime NotAfter
        {
            get { return itsX509.NotAfter; }
        }

        public string PublicKey
        {
            get { return itsX509.GetPublicKeyString(); }
        }

        public byte[] ToRawData()
        {
            return itsX509.RawData;
        }

        public string Subject
        {
            get { return itsX509.SubjectName.Name; }
        }

        public string Thumbprint
        {
            get { return itsX509.Thumbprint; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type must match, so an instance of a derived class never equals a plain
            // wrapper.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((X509CertificateWrapper)obj);
        }

        public override int GetHashCode()
        {
            return itsX509.GetHashCode();
        }

        public override string ToString()
        {
            // InsertLineBreaks wraps the Base64 every 76 characters, and the BEGIN/END markers are
            // not added.
            return Convert.ToBase64String(itsX509.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks);
        }

        protected bool Equals(X509CertificateWrapper other)
        {
            if (other == null)
            {
                return false;
            }

            // The hash string is computed from the certificate's encoded data, so wrappers around
            // separately loaded copies of one certificate still compare equal.
            return itsX509.GetCertHashString() == other.itsX509.GetCertHashString();
        }

        private static string NormalizePem(string pem)
        {
            // For example, the BEGIN marker, CRLF, "MIIB", CRLF and the END marker reduce to
            // "MIIB"; only the markers, CR and LF are removed, so spaces or tabs stay in.
            return pem.Replace(CertBeginHeader, string.Empty).Replace(CertEndFooter, string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
        }
    }
}
