namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The credentials for a device: the administrator's, the SNMP v1/v2 communities and the SNMP v3 user.
    /// </summary>
    public class DeviceCredentials
    {
        public AdminCredentials Admin { get; set; }
        public SnmpV1V2Read SnmpV1V2Read { get; set; }
        public SnmpV1V2ReadWrite SnmpV1V2ReadWrite { get; set; }
        public SnmpV3 SnmpV3 { get; set; }
        public PasswordCredentials PjlPassword { get; set; }
        public PasswordCredentials FileSystemPassword { get; set; }
        public PasswordCredentials BootloaderPassword { get; set; }
        public OAuthCredentials OAuthCredentials { get; set; }

        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public DeviceCredentials()
        {
        }

        /// <summary>
        /// Initializes a copy of the given credentials; a null source gives empty credentials.
        /// </summary>
        public DeviceCredentials(DeviceCredentials source)
        {
            if (source == null)
            {
                return;
            }

            if (source.Admin != null)
            {
                this.Admin = new AdminCredentials { UserName = source.Admin.UserName, Password = source.Admin.Password };
            }

            if (source.SnmpV1V2Read != null)
            {
                this.SnmpV1V2Read = new SnmpV1V2Read { Password = source.SnmpV1V2Read.Password };
            }

            if (source.SnmpV1V2ReadWrite != null)
            {
                this.SnmpV1V2ReadWrite = new SnmpV1V2ReadWrite { Password = source.SnmpV1V2ReadWrite.Password };
            }

            if (source.PjlPassword != null)
            {
                this.PjlPassword = new PasswordCredentials { Password = source.PjlPassword.Password };
            }

            if (source.FileSystemPassword != null)
            {
                this.FileSystemPassword = new PasswordCredentials { Password = source.FileSystemPassword.Password };
            }

            if (source.BootloaderPassword != null)
            {
                this.BootloaderPassword = new PasswordCredentials { Password = source.BootloaderPassword.Password };
            }

            if (source.OAuthCredentials != null)
            {
                this.OAuthCredentials = new OAuthCredentials { Token = source.OAuthCredentials.Token };
            }

            if (source.SnmpV3 != null)
            {
                this.SnmpV3 = new SnmpV3
                {
                    UserName = source.SnmpV3.UserName,
                    AuthenticationPassword = source.SnmpV3.AuthenticationPassword,
                    AuthenticationProtocol = source.SnmpV3.AuthenticationProtocol,
                    PrivacyPassword = source.SnmpV3.PrivacyPassword,
                    PrivacyProtocol = source.SnmpV3.PrivacyProtocol,
                    Context = source.SnmpV3.Context
                };
            }
        }
    }
}
