namespace MelteRo.Steps
{
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Pkcs;
    using Org.BouncyCastle.X509.Extension;
    using EapNetworkLib;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Finds PEM-style certificate signing requests inside device pages and checks them for subject
    /// alternative names.
    /// </summary>
    internal class CertificateSigningRequest
    {
        private const string BeginToken = "-----BEGIN CERTIFICATE REQUEST-----";
        private const string EndToken = "-----END CERTIFICATE REQUEST-----";

        private readonly IEapLogger itsLogger;

        public CertificateSigningRequest(IEapLogger logger)
        {
            itsLogger = logger;
        }

        /// <summary>
        /// Parse a substring of an input string that could contain a valid CSR.
        /// </summary>
        /// <param name="input">The string to search for a valid CSR.</param>
        /// <param name="candidateCsrString">The candidate CSR substring if one or more was found in the input or null if none found.</param>
        /// <returns>True if a candidate CSR string was found in the input string, false otherwise.</returns>
        public bool TryParseCsrCandidateString(string input, out string candidateCsrString)
        {
            bool found = false;
            candidateCsrString = null;
            if (input != null)
            {
                // Ordinal search matches the armour lines exactly, regardless of the current
                // culture.
                int left = input.IndexOf(BeginToken, StringComparison.Ordinal);
                int right = input.IndexOf(EndToken, StringComparison.Ordinal);
                // The end marker must come after the begin marker; an end marker found first gives
                // no candidate, even when a later begin and end pair exists.
                if (left != -1 && right > left)
                {
                    // The substring keeps both armour lines. For example, begin at 10 and end at
                    // 200 takes 200 + 33 - 10 = 223 characters.
                    candidateCsrString = input.Substring(left, (right + EndToken.Length) - left);
                    found = true;
                }
                else
                {
                    // A null input returns false without logging; only non-null text without a CSR
                    // is logged.
                    itsLogger.Debug("    The html returned by the device did not contain the CSR.");
                }
            }
            return found;
        }

        /// <summary>
        /// Decodes the CSR (Base64, with or without its armour lines) and lists the names of its
        /// subject alternative name extension (2.5.29.17); a malformed request throws.
        /// </summary>
        public static bool HasSubjectAlternativeNames(string CsrWithSans)
        {
            //// Load CSR
            string base64 = CsrWithSans.Replace(BeginToken, string.Empty).Replace(EndToken, string.Empty);
            var csrObject = new Pkcs10CertificationRequest(Convert.FromBase64String(base64));

            //// Check if CSR has San
            List<String> allSans = new List<String>();
            X509Extension extension = csrObject.GetRequestedExtensions()?.GetExtension(X509Extensions.SubjectAlternativeName);
            if (extension != null)
            {
                foreach (GeneralName name in GeneralNames.GetInstance(X509ExtensionUtilities.FromExtensionValue(extension.Value)).GetNames())
                {
                    allSans.Add(name.Name.ToString());
                }
            }
            return allSans.Count > 0;
        }
    }
}
