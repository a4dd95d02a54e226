// Stand-in for NetToolWorks.Snmp: makes localised USM keys from passwords (RFC 3414 A.2).
using System.Text;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Creates localised authentication and privacy keys; null when the protocol is none or there is no password.
    /// </summary>
    public static class KeyHelper
    {
        public static byte[] CreateAuthenticationKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm algorithm)
        {
            return CreateAuthenticationKey(password, engineId, algorithm, Encoding.UTF8);
        }

        public static byte[] CreateAuthenticationKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm algorithm, Encoding encoding)
        {
            if (algorithm == SnmpAuthenticationAlgorithm.noAuth || string.IsNullOrEmpty(password))
            {
                return null;
            }

            return Usm.LocalizeKey(password, engineId, algorithm, encoding);
        }

        public static byte[] CreatePrivacyKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm authenticationAlgorithm, SnmpPrivacyAlgorithm privacyAlgorithm)
        {
            return CreatePrivacyKey(password, engineId, authenticationAlgorithm, privacyAlgorithm, Encoding.UTF8);
        }

        public static byte[] CreatePrivacyKey(string password, byte[] engineId, SnmpAuthenticationAlgorithm authenticationAlgorithm, SnmpPrivacyAlgorithm privacyAlgorithm, Encoding encoding)
        {
            if (authenticationAlgorithm == SnmpAuthenticationAlgorithm.noAuth || privacyAlgorithm == SnmpPrivacyAlgorithm.None || string.IsNullOrEmpty(password))
            {
                return null;
            }

            return Usm.PrivacyKey(password, engineId, authenticationAlgorithm, privacyAlgorithm, encoding);
        }
    }
}
