/*
 * Plain property bag for device login details: admin user and password, SNMP v1 read and
 * read-write credentials, a user name and context, authentication and privacy passwords, and their
 * protocol types. It has no validation.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    public class DeviceCredentials
    {
        public string AdminUserName { get; set; }

        public string AdminPassword { get; set; }

        public string SnmpV1ReadCredential { get; set; }
        
        public string SnmpV1ReadWriteCredential { get; set; }

        public string UserName { get; set; }

        public string Context { get; set; }

        public string AuthenticationPassword { get; set; }

        public string PrivacyPassword { get; set; }

        public AuthenticationProtocolType AuthenticationProtocolType { get; set; }

        public PrivacyProtocolType PrivacyProtocolType { get; set; }
    }
}
