using System;

using Mono.Security;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Text;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    ///   Provides information about the distinguished name of an X509 certificate
    /// </summary>
    public static class X509Certificate2ExtensionMethods
    {
        /// <summary>
        ///   Gets an array of URIs from the X509Extension
        /// </summary>
        /// <param name="certificate"> Certificate whose Certificate Revocation List URIs are required. </param>
        /// <returns> Array of Uri </returns>
        public static Uri[] GetCertificateRevocationListUris(this X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            var uriList = new List<Uri>();

            const string cdpOid = "2.5.29.31";

            // Only the first CRL distribution points extension is read.
            X509Extension ext = certificate.Extensions.Cast<X509Extension>().FirstOrDefault(ex => ex.Oid.Value == cdpOid);

            if (ext != null)
            {
                uriList.AddRange(GetCertificateRevocationListUris(ext));
            }

            return uriList.ToArray();
        }

        /// <summary>
        ///   Gets an array of URIs from the X509Extension
        /// </summary>
        /// <param name="extension"> Extension containing Certificate Revocation List URIs. </param>
        /// <returns> Array of Uri </returns>
        public static Uri[] GetCertificateRevocationListUris(this X509Extension extension)
        {
            Guard.ArgumentNotNull(extension, "extension");

            var uriList = new List<Uri>();

            // Mono's Format(true) does not write out distribution points, so elsewhere than on
            // Windows the URIs are read from the extension's DER value.
            if (OSPlatform.IsUnix())
            {
                var distributionPoints = Org.BouncyCastle.Asn1.X509.CrlDistPoint.GetInstance(
                    Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(extension.RawData)).GetDistributionPoints();
                foreach (var point in distributionPoints)
                {
                    var names = point.DistributionPointName;
                    if (names == null || names.PointType != Org.BouncyCastle.Asn1.X509.DistributionPointName.FullName)
                    {
                        continue;
                    }

                    foreach (var name in Org.BouncyCastle.Asn1.X509.GeneralNames.GetInstance(names.Name).GetNames())
                    {
                        var text = name.TagNo == Org.BouncyCastle.Asn1.X509.GeneralName.UniformResourceIdentifier ? name.Name.ToString() : null;
                        if (text != null && text.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        {
                            uriList.Add(new Uri(text));
                        }
                    }
                }

                return uriList.ToArray();
            }

            // URIs are parsed from the multi-line text that Format(true) produces, so the result
            // depends on how the platform formats this extension.
            string[] lines = extension.Format(true).Split(new[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Only lines of the form "URL=..." are kept. Lines for other name types, such as LDAP
            // or file names, are filtered out by the "http" check below.
            foreach (string currLine in lines.Where(s => s.Trim().StartsWith("URL=", StringComparison.OrdinalIgnoreCase)))
            {
                // Splitting on every '=' keeps only the text up to a second '=', so a URL with a
                // query string is cut short.
                string[] splitLine = currLine.Split('=');

                if (splitLine[1].StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    // The Uri constructor throws UriFormatException if the text after "URL=" is
                    // not a valid absolute URI.
                    var uri = new Uri(splitLine[1]);
                    uriList.Add(uri);
                }
            }

            return uriList.ToArray();
        }

        /// <summary>
        /// For the given certificate, get the full distinguished name (i.e. "subject" value)
        /// </summary>
        /// <param name="certificate">Certificate whose name is required.</param>
        /// <returns>String containing the distinguished name, or an informative message if the field is empty.</returns>
        public static string GetCertificateName(this X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            // When the subject is missing, this message is returned rather than null, so callers
            // can log the result directly.
            string outputValue = "null or empty subject name in certificate";

            X500DistinguishedName issuer = certificate.SubjectName;
            if (issuer != null)
            {
                string issuerString = issuer.Name;
                if (!string.IsNullOrEmpty(issuerString))
                {
                    outputValue = issuerString;
                }
            }

            return outputValue;
        }

        /// <summary>
        /// Check whether the certificate request contained the BasicConstraints extension or not.
        /// </summary>
        /// <param name="certificate"> Certificate with extensions that are checked </param>
        /// <returns> true if the basic constraints extension is in the request, false if it is not. </returns>
        public static bool HasBasicConstraintsExtension(this X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            const string basicConstraintsOid = "2.5.29.19";

            X509Extension ext = certificate.Extensions.Cast<X509Extension>().FirstOrDefault(ex => ex.Oid.Value == basicConstraintsOid);

            if (ext != null)
            {
                // The extension only counts if the platform created it as an
                // X509BasicConstraintsExtension; a raw extension with the same OID returns false.
                var basicConstraints = ext as X509BasicConstraintsExtension;
                if (basicConstraints != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check whether the certificate request contained the BasicConstraints extension or not.
        /// </summary>
        /// <param name="certificate"> Certificate with extensions that are checked </param>
        /// <returns> true if the certificate allows a certificate authority, false if it does not. </returns>
        public static bool BasicConstraintsExtensionAllowsForCertificateAuthority(this X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            const string basicConstraintsOid = "2.5.29.19";

            X509Extension ext = certificate.Extensions.Cast<X509Extension>().FirstOrDefault(ex => ex.Oid.Value == basicConstraintsOid);

            if (ext != null)
            {
                var basicConstraints = ext as X509BasicConstraintsExtension;
                return basicConstraints != null && basicConstraints.CertificateAuthority;
            }

            return false;
        }

        /// <summary>
        /// Find the HTTP locations of the issuer certificate in the AIA extension of the certificate.
        /// </summary>
        /// <param name="certificate"> Certificate that should have the Authority Information Access extension </param>
        /// <returns> List of URIs, empty if there is no such extension or no list of URIs </returns>
        public static IEnumerable<Uri> GetIssuerCertificateHttpAcquisitionUris(this X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(certificate, "certificate");

            var uriList = new List<Uri>(0);

            const string authorityInfoAccessOid = "1.3.6.1.5.5.7.1.1";

            X509Extension ext = certificate.Extensions.Cast<X509Extension>().FirstOrDefault(ex => ex.Oid.Value == authorityInfoAccessOid);

            if (ext == null)
            {
                return uriList;
            }

            // The raw data of the extension is parsed as a SEQUENCE of AccessDescription entries.
            // Each one is a SEQUENCE (tag 0x30) holding an access method OID and a location.
            var aiaAsnRaw = new ASN1(ext.RawData);
            var accessDescriptionList = new List<ASN1>(0);

            int totalAsns = aiaAsnRaw.Count;
            for (int i = 0; i < totalAsns; i++)
            {
                ASN1 accessDescription = aiaAsnRaw.Element(i, 0x30);
                if (accessDescription != null)
                {
                    accessDescriptionList.Add(accessDescription);
                }
            }

            foreach (ASN1 currAccessDescription in accessDescriptionList)
            {
                ASN1 methodOid = currAccessDescription.Element(0, 0x06);
                // The full DER encoding of the access method OID (tag, length and value) is
                // compared with the id-ad-caIssuers OID 1.3.6.1.5.5.7.48.2.
                byte[] expectedOid = { 0x06, 0x08, 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x02 };
                if (methodOid == null || !methodOid.Equals(expectedOid))
                {
                    continue;
                }

                // Tag 0x86 is a context-specific uniformResourceIdentifier GeneralName. Other
                // location forms, such as directory names, are skipped.
                ASN1 identifierAsn1 = currAccessDescription.Element(1, 0x86);
                if (identifierAsn1 == null)
                {
                    continue;
                }

                string url = new ASCIIEncoding().GetString(identifierAsn1.Value);
                Uri baseUri;
                bool canCreateUri = Uri.TryCreate(url, UriKind.Absolute, out baseUri);
                // Values that cannot be parsed as absolute URIs are skipped without an error, and
                // only http or https schemes are returned.
                if (canCreateUri && baseUri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    uriList.Add(baseUri);
                }
            }

            return uriList;
        }
    }
}
