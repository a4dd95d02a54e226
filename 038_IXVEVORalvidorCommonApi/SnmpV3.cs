namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The SNMP v3 user of a device. The protocols are the names of the members of
    /// <see cref="AuthenticationProtocolType"/> and <see cref="PrivacyProtocolType"/>.
    /// </summary>
    public class SnmpV3
    {
        public string UserName { get; set; }
        public string AuthenticationPassword { get; set; }
        public string AuthenticationProtocol { get; set; }
        public string PrivacyPassword { get; set; }
        public string PrivacyProtocol { get; set; }
        public string Context { get; set; }

        /// <summary>
        /// SNMP v3 authentication protocols.
        /// </summary>
        public enum AuthenticationProtocolType
        {
            MD5,
            SHA,
            SHA1
        }

        /// <summary>
        /// SNMP v3 privacy protocols.
        /// </summary>
        public enum PrivacyProtocolType
        {
            DES,
            AES
        }
    }
}
