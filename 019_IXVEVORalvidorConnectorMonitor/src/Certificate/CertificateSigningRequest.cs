using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    /// <summary>
    /// Holds the subject, key and IP address alternative names for one CSR and renders it as Base64
    /// DER PKCS#10.
    /// </summary>
    internal class CertificateSigningRequest
    {
        /// <summary>
        /// CertificateInstaller and CertificateValidator build their subject matches from these
        /// constants, so changing them stops existing certificates from matching.
        /// </summary>
        public const string Country = @"US";
        public const string Organization = @"IXVEVO Inc.";
        public const string OrganizationUnit = @"IXVEVO Jetadvantage Management Connector";

        private readonly List<string> itsSubjectAlternativeNames;

        public CertificateSigningRequest(string commonName, RSAParameters keyParameters, IEnumerable<string> subjectAlternativeNames)
        {
            this.CommonName = commonName;
            this.KeyParameters = keyParameters;
            // Copies the names so that later changes to the caller's sequence do not alter the
            // request.
            itsSubjectAlternativeNames = new List<string>(subjectAlternativeNames);
        }

        public string CommonName { get; }

        public RSAParameters KeyParameters { get; }

        /// <summary>
        /// Returns a fresh copy on each get, so callers cannot change the stored names.
        /// </summary>
        public IList<string> SubjectAlternativeNames => new List<string>(itsSubjectAlternativeNames);

        public override string ToString()
        {
            return this.CreateWithKeyPair(KeyParameters);
        }

        private string CreateWithKeyPair(RSAParameters rsaParameters)
        {
            string csr;
            // Hashtable gives no fixed key order, so the order of the RDNs in the subject is not
            // guaranteed.
            var subjectDn = new Hashtable
            {
                {X509Name.CN, CommonName},
                {X509Name.C, Country},
                {X509Name.O, Organization},
                {X509Name.OU, OrganizationUnit},
            };

            var altNames = new GeneralNames
                (
                    itsSubjectAlternativeNames.Select(name => new GeneralName(GeneralName.IPAddress, name)).ToArray()
                );

            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(rsaParameters);

                var bcKeyPair = DotNetUtilities.GetKeyPair(rsa);
                // Signs the request with SHA-256 with RSA, using the same private key whose public
                // half goes into the request.
                var factory = new Asn1SignatureFactory(PkcsObjectIdentifiers.Sha256WithRsaEncryption.Id, bcKeyPair.Private);

                // Each entry in oids must sit at the same index as its value in values.
                var oids = new[]
                {
                    X509Extensions.KeyUsage,
                    X509Extensions.ExtendedKeyUsage,
                    X509Extensions.SubjectAlternativeName,
                    X509Extensions.SubjectKeyIdentifier
                };

                var values = new[]
                {
                    new X509Extension(true, new DerOctetString(new KeyUsage((int) (KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment | KeyUsage.DataEncipherment)))),
                    new X509Extension(false, new DerOctetString(new ExtendedKeyUsage(KeyPurposeID.IdKPServerAuth))),
                    new X509Extension(false, new DerOctetString(altNames)),
                    new X509Extension(false, new DerOctetString(new SubjectKeyIdentifierStructure(bcKeyPair.Public)))
                };

                
                var extensions = new X509Extensions(oids, values);
                // The extensions travel as a PKCS#9 extension request attribute for the signer to
                // copy into the certificate.
                var attribute = new X509Attribute(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest.Id, extensions);

                var csrBuilder = new Pkcs10CertificationRequest(factory, new X509Name(new ArrayList(subjectDn.Keys), subjectDn), bcKeyPair.Public, new DerSet(attribute));
                csr = Convert.ToBase64String(csrBuilder.GetDerEncoded());
            }

            return csr;
        }
    }
}
