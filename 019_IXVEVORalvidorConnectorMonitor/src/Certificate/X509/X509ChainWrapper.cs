/*
 * Validates a certificate chain once, at construction, and keeps the result. The certificate and
 * the extra certificates are turned into X509Certificate2 objects through their raw bytes, and the
 * extra ones go into the chain policy's extra store. The chain passes only if X509Chain.Build
 * succeeds and every element above the leaf is one of those extra certificates. Status later
 * reports the ChainStatus entries from that same build.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    internal class X509ChainWrapper : IX509Chain
    {
        private readonly X509Chain itsChain;
        private readonly IEnumerable<X509Certificate2> itsExtraCertificates;

        private readonly bool isValid;

        public X509ChainWrapper(IX509Certificate certificate, IEnumerable<IX509Certificate> extraChainCertificates)
        {
            // Revocation is not checked and an unknown authority is allowed, so Build can succeed
            // with a root the machine does not trust. The thumbprint check that follows is what
            // limits which certificates may form the chain.
            itsChain = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.NoCheck,
                    RevocationFlag = X509RevocationFlag.ExcludeRoot,
                    VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority,
                    VerificationTime = System.DateTime.Now,
                    UrlRetrievalTimeout = new System.TimeSpan(0, 0, 0),
                },
            };

            itsExtraCertificates = new List<X509Certificate2>(extraChainCertificates.Select(c => new X509Certificate2(c.ToRawData())));
            itsChain.ChainPolicy.ExtraStore.AddRange(itsExtraCertificates.ToArray());

            isValid = itsChain.Build(new X509Certificate2(certificate.ToRawData())) && VerifyChainThumbprints();
        }

        public bool IsValid()
        {
            return isValid;
        }

        public string Status
        {
            get
            {
                string[] chainStatuses = itsChain.ChainStatus.Select(
                    x => string.Format(CultureInfo.InvariantCulture, "{0} ({1})", x.StatusInformation.Trim(), x.Status)).ToArray();

                // With no ChainStatus entries the text is "No errors."; otherwise each entry
                // becomes "information (status)", and the entries are joined with commas.
                string result = "No errors.";
                if (chainStatuses.Length > 0)
                {
                    result = string.Join(", ", chainStatuses);
                }

                return result;
            }
        }

        private bool VerifyChainThumbprints()
        {
            var chainElements = itsChain.ChainElements.Cast<X509ChainElement>().ToList();
            if (chainElements.Count == 1)
            {
                // if there is just a self signed certificate, it isn't the one we are looking for
                return false;
            }

            // Index 0 is the certificate itself, and from index 1 up every element's thumbprint
            // must match an extra certificate. For a chain of leaf, intermediate and root, both
            // the intermediate and the root must be in the list.
            for (int i = 1; i < chainElements.Count; ++i)
            {
                if (itsExtraCertificates.All(x => x.Thumbprint != chainElements[i].Certificate.Thumbprint))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
