using System;
using System.Globalization;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // This class represents the SNMP parameters sent with every SNMP version 3 packet.
    // Each device has its own set of credentials, which have been previously configured
    // before any FWS operation.
    public class SnmpV3Credential
    {
        /// <summary>
        /// Both passphrases, when present, must be at least this many characters.
        /// </summary>
        public const int MinPassphraseLength = 8;

        /// <summary>
        /// The user name must not be null or blank; the passphrase pair picks the security level,
        /// and any other combination throws.
        /// </summary>
        public SnmpV3Credential(string userName,
            SnmpV3AuthenticationAlgorithm authenticationAlgorithm,
            SnmpV3PrivacyAlgorithm privacyAlgorithm,
            string authenticationPassphrase,
            string privacyPassphrase,
            string context)
        {
            Guard.ArgumentNotNullOrWhiteSpace(userName, "userName");

            itsUserName = userName;
            itsContext = context;
            itsAuthenticationAlgorithm = authenticationAlgorithm;
            itsPrivacyAlgorithm = privacyAlgorithm;

            // Checked first: both passphrases non-blank gives authentication and privacy.
            if (IsAuthenticationPrivacy(authenticationPassphrase, privacyPassphrase))
            {
                CreateAuthenticationPrivacy(authenticationPassphrase, privacyPassphrase);
                return;
            }

            // A non-blank authentication passphrase with a null privacy passphrase; a blank
            // privacy passphrase instead matches nothing and throws.
            if (IsAuthenticationNoPrivacy(authenticationPassphrase, privacyPassphrase))
            {
                CreateAuthenticationNoPrivacy(authenticationPassphrase);
                return;
            }

            // Only both null counts as no security; blank or empty strings do not.
            if (IsNoAuthenticationNoPrivacy(authenticationPassphrase, privacyPassphrase))
            {
                CreateNoAuthenticationNoPrivate();
                return;
            }

            // Reached for a privacy passphrase without an authentication one, or any blank
            // passphrase.
            throw new SnmpException("Unsupported SNMPv3 credential configuration.  Must be 'No Authentication, No Privacy', 'Authentication, No Privacy', or 'Authentication, Privacy'.");
        }

        public string UserName
        {
            get { return itsUserName; }
        }

        public string Context
        {
            get { return itsContext;}
        }

        public SnmpV3AuthenticationAlgorithm AuthenticationAlgorithm
        {
            get { return itsAuthenticationAlgorithm; }
        }

        public SnmpV3PrivacyAlgorithm PrivacyAlgorithm
        {
            get { return itsPrivacyAlgorithm; }
        }

        public string AuthenticationPassphrase
        {
            get { return itsAuthenticationPassphrase; }
        }

        public string PrivacyPassphrase
        {
            get { return itsPrivacyPassphrase; }
        }

        /// <summary>
        /// Counts characters as given, with no trimming, so surrounding spaces add to the length.
        /// </summary>
        private static void CheckPassphraseLength(string passphrase)
        {
            if (passphrase.Length < MinPassphraseLength)
            {
                throw new ArgumentOutOfRangeException("passphrase",
                    "SNMP version 3 passphrases must be at least "
                    + MinPassphraseLength.ToString(CultureInfo.InvariantCulture) + " characters long.");
            }
        }

        private void CreateAuthenticationPrivacy(string authenticationPassphrase, string privacyPassphrase)
        {
            CheckPassphraseLength(authenticationPassphrase);
            CheckPassphraseLength(privacyPassphrase);

            itsAuthenticationPassphrase = authenticationPassphrase;
            itsPrivacyPassphrase = privacyPassphrase;
        }

        private void CreateAuthenticationNoPrivacy(string authenticationPassphrase)
        {
            CheckPassphraseLength(authenticationPassphrase);

            itsAuthenticationPassphrase = authenticationPassphrase;
            // Privacy is cleared explicitly so the privacy algorithm has no passphrase to use.
            itsPrivacyPassphrase = null;
        }

        private void CreateNoAuthenticationNoPrivate()
        {
            itsAuthenticationPassphrase = null;
            itsPrivacyPassphrase = null;
        }

        private static bool IsAuthenticationPrivacy(string authenticationPassphrase, string privacyPassphrase)
        {
            return IsNotNullOrWhiteSpace(authenticationPassphrase) && IsNotNullOrWhiteSpace(privacyPassphrase);
        }

        private static bool IsAuthenticationNoPrivacy(string authenticationPassphrase, string privacyPassphrase)
        {
            return IsNotNullOrWhiteSpace(authenticationPassphrase) && (privacyPassphrase == null);
        }

        private static bool IsNoAuthenticationNoPrivacy(string authenticationPassphrase, string privacyPassphrase)
        {
            return (authenticationPassphrase == null) && (privacyPassphrase == null);
        }

        /// <summary>
        /// Whitespace-only strings count as blank because of the Trim.
        /// </summary>
        private static bool IsNotNullOrWhiteSpace(string value)
        {
            return (value != null) && !string.IsNullOrEmpty(value.Trim());
        }

        private readonly SnmpV3AuthenticationAlgorithm itsAuthenticationAlgorithm;
        private string itsAuthenticationPassphrase;
        private readonly string itsContext;
        private readonly SnmpV3PrivacyAlgorithm itsPrivacyAlgorithm;
        private string itsPrivacyPassphrase;
        private readonly string itsUserName;
    }
}
