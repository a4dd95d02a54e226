using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Class for extending X509Certificate objects
    /// </summary>
    public static class X509Certificate2ExtensionMethods
    {
        #region Extension Methods
        /// <summary>
        /// Gets the HTTP URIs for the certificate revocation list (CRL)
        /// </summary>
        /// <param name="certificate">Certificate to extend</param>
        /// <returns>Array of URIs</returns>
        public static Uri[] GetCertificateRevocationListUris(this X509Certificate2 certificate)
        {
            var uris = new List<Uri>();
            var crlDistributionPoint = certificate.Extensions.Cast<X509Extension>().FirstOrDefault(ex => ex.Oid.Value == "2.5.29.31");

            if (crlDistributionPoint != null)
            {
                uris.AddRange(crlDistributionPoint.GetCertificateRevocationListUris());
            }

            return uris.ToArray();
        }

        /// <summary>
        /// Gets the HTTP URIs for the certificate revocation list (CRL)
        /// </summary>
        /// <param name="extension">Extension to extend</param>
        /// <returns>Array of URIs</returns>
        public static Uri[] GetCertificateRevocationListUris(this X509Extension extension)
        {
            var uris = new List<Uri>();
            // The text comes from the multi-line Format output, which lists each distribution
            // point as a "URL=" line; matching ignores leading spaces.
            var lines = extension.Format(true).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).
                Where(s => s.Trim().StartsWith("URL=", StringComparison.OrdinalIgnoreCase));

            foreach (var line in lines)
            {
                // The part after the first '=' is taken as the address, so a URL whose query
                // contains '=' is cut short there; the untrimmed line keeps any indent in part 0,
                // not part 1.
                var parts = line.Split('=');

                // Only http and https addresses are kept; LDAP and other schemes are skipped.
                if (parts[1].StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    var uri = new Uri(parts[1]);

                    uris.Add(uri);
                }
            }

            return uris.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// Object representing a single entry within a PKCS#7 certificate revocation list
    /// </summary>
    /// <remarks>
    /// Entries include the certificate serial number, the date on which the certificate was revoked, and 
    /// an optional reason for the revocation
    /// </remarks>
    public class X509CertificateRevocationEntry
    {
        #region Properties
        /// <summary>
        /// Gets or sets the serial number of the revoked certificate
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the date on which the serial number was revoked
        /// </summary>
        public DateTime RevocationDate { get; set; }

        /// <summary>
        /// Gets or sets the reason the certificate was revoked (i.e., "CA Compromise", "Certificate Hold", etc.)
        /// </summary>
        public string ReasonCode { get; set; }
        #endregion
    }
}
