/*
 * Holds the subject and key settings for a certificate signing request as strings. An extended
 * form copies all eight shared settings from a base instance and adds two more.
 */
using MelteRo.Steps;
using System.Collections.Concurrent;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class CertCsrParameters
    {
        public string CommonName { get; set; }

        public string Organization { get; set; }

        public string OrganizationalUnit { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string RsaKeyLength { get; set; }

        public string SignatureAlgorithm { get; set; }
    }

    class UnifiedCertCsrParameters : CertCsrParameters
    {
        /// <summary>
        /// Copies each property individually, so later changes to the source object do not show up
        /// here. A null argument throws.
        /// </summary>
        public UnifiedCertCsrParameters(CertCsrParameters commonCsrParameters)
        {
            City = commonCsrParameters.City;
            CommonName = commonCsrParameters.CommonName;
            Country = commonCsrParameters.Country;
            Organization = commonCsrParameters.Organization;
            OrganizationalUnit = commonCsrParameters.OrganizationalUnit;
            RsaKeyLength = commonCsrParameters.RsaKeyLength;
            SignatureAlgorithm = commonCsrParameters.SignatureAlgorithm;
            State = commonCsrParameters.State;
        }

        public string PrivateKeyExportable { get; set; }

        public string SubjectAlternativeNames { get; set; }
    }
}
