using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Maps this library's algorithm enums onto the underlying SNMP library's enums.
    /// </summary>
    internal static class SnmpV3PassphraseAlgorithmConverter
    {
        public static SnmpAuthenticationAlgorithm ToNtwSnmpAuthenticationAlgorithm(SnmpV3AuthenticationAlgorithm snmpV3AuthenticationAlgorithm)
        {
            switch (snmpV3AuthenticationAlgorithm)
            {
                case SnmpV3AuthenticationAlgorithm.MD5:
                    return SnmpAuthenticationAlgorithm.MD5;
                case SnmpV3AuthenticationAlgorithm.SHA:
                // Any unrecognised authentication value falls back to SHA1, never failing.
                default:
                    return SnmpAuthenticationAlgorithm.SHA1;
            }
        }

        public static SnmpPrivacyAlgorithm ToNtwSnmpPrivacyAlgorithm(SnmpV3PrivacyAlgorithm snmpV3PrivacyAlgorithm)
        {
            switch (snmpV3PrivacyAlgorithm)
            {
                case SnmpV3PrivacyAlgorithm.DES:
                    return SnmpPrivacyAlgorithm.DES;
                case SnmpV3PrivacyAlgorithm.TripleDES:
                    return SnmpPrivacyAlgorithm.TripleDES;
                case SnmpV3PrivacyAlgorithm.AES:
                    return SnmpPrivacyAlgorithm.AES;
                case SnmpV3PrivacyAlgorithm.AES128:
                    return SnmpPrivacyAlgorithm.AES128;
                case SnmpV3PrivacyAlgorithm.AES192:
                    return SnmpPrivacyAlgorithm.AES192;
                case SnmpV3PrivacyAlgorithm.AES256:
                    return SnmpPrivacyAlgorithm.AES256;
                // Any unrecognised privacy value maps to None, so encryption is silently disabled
                // for it.
                default:
                    return SnmpPrivacyAlgorithm.None;
            }
        }
    }
}
