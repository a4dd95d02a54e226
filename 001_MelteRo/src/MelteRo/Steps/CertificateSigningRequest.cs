namespace MelteRo.Steps
{
    using CERTENROLLLib;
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
        /// Decodes the CSR through the CertEnroll COM objects, so this works only on Windows, and a
        /// malformed request throws from InitializeDecode.
        /// </summary>
        public static bool HasSubjectAlternativeNames(string CsrWithSans)
        {
            //// Load CSR
            IX509CertificateRequestPkcs10 csrObject = (IX509CertificateRequestPkcs10)Activator.CreateInstance(Type.GetTypeFromProgID("X509Enrollment.CX509CertificateRequestPkcs10"));
            csrObject.InitializeDecode(CsrWithSans, EncodingType.XCN_CRYPT_STRING_BASE64_ANY);

            //// Check if CSR has San
            List<String> allSans = new List<String>();
            foreach (IX509Extension extensions in csrObject.X509Extensions)
            {
                if (extensions.ObjectId.Value.Equals("2.5.29.17"))
                {
                    IX509ExtensionAlternativeNames objObjectId = (IX509ExtensionAlternativeNames)Activator.CreateInstance(Type.GetTypeFromProgID("X509Enrollment.CX509ExtensionAlternativeNames"));
                    // The raw extension value is read as base64 and decoded again through the
                    // alternative-names object to list each name.
                    objObjectId.InitializeDecode(EncodingType.XCN_CRYPT_STRING_BASE64, extensions[EncodingType.XCN_CRYPT_STRING_BASE64]);
                    foreach (IAlternativeName name in objObjectId.AlternativeNames)
                    {
                        allSans.Add(name.strValue);
                    }
                }
            }
            return allSans.Count > 0;
        }
    }
}
