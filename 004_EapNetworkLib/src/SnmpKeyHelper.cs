using static EapNetworkLib.EapLog;
using static EapNetworkLib.NetLibDeviceCredentials;
using NetToolWorks.Snmp;

namespace EapNetworkLib
{
    /// <summary>
    /// Key helper for SNMP
    /// </summary>
    public class SnmpKeyHelper
    {
        /// <summary>
        /// Variable to hold authentication key
        /// </summary>
        private string authenticationKey;

        /// <summary>
        /// Variable to hold privacy key
        /// </summary>
        private string privacyKey;

        /// <summary>
        /// Keys are derived once here and are tied to this engine ID. A different engine or changed
        /// credentials needs a new helper.
        /// </summary>
        public SnmpKeyHelper(byte[] engineId, NetLibDeviceCredentials credentials)
        {
            GenerateKeys(engineId, credentials);
        }

        /// <summary>
        /// Generates the passphrase keys which will be used for 'auth' and 'priv' fields during SNMPv3 communication.
        /// </summary>
        /// <param name="engineId">The engine id the keys are localized to</param>
        /// <param name="credentials">Credentials containing passphrase and identification parameters</param>
        private void GenerateKeys(byte[] engineId, NetLibDeviceCredentials credentials)
        {
            byte[] authKey = KeyHelper.CreateAuthenticationKey(
                credentials.SnmpV3AuthenticationPassword,
                engineId,
                credentials.SnmpV3AuthenticationProtocol.ToNtw());

            // Also takes the authentication protocol, so changing that protocol changes the
            // privacy key as well.
            byte[] privKey = KeyHelper.CreatePrivacyKey(
                credentials.SnmpV3PrivacyPassword,
                engineId,
                credentials.SnmpV3AuthenticationProtocol.ToNtw(),
                credentials.SnmpV3PrivacyProtocol.ToNtw());

            // Both keys are kept or neither is. If either derivation returns null, both become
            // empty strings.
            if (privKey != null && authKey != null)
            {
                // Upper-case hex with two characters per byte, so a 16-byte key gives 32
                // characters.
                authenticationKey = authKey.ToHexString();
                privacyKey = privKey.ToHexString();
            }
            else
            {
                authenticationKey = string.Empty;
                privacyKey = string.Empty;
            }
        }

        /// <summary>
        /// Gets AuthenticationKey
        /// </summary>
        public string AuthenticationKey
        {
            get
            {
                return this.authenticationKey;
            }
        }

        /// <summary>
        /// Gets PrivacyKey
        /// </summary>
        public string PrivacyKey
        {
            get
            {
                return this.privacyKey;
            }
        }
    }
}
