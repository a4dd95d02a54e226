using System.Collections.Generic;

namespace EapNetworkLib
{
    /// <summary>
    /// Specifies the credentials to use for accessing a device
    /// </summary>
    public class NetLibDeviceCredentials
    {
        /// <summary>
        /// Represents the default snmp community name
        /// </summary>
        public const string DefaultSnmpV1V2CommunityName = "public";

        // Board level passwords

        private string bootLoaderPass = string.Empty;
        /// <summary>
        /// Every string credential starts empty rather than null; the guarded setters keep them
        /// non-null.
        /// </summary>
        private string cryptoDiskPass = string.Empty;
        private string fileSystemPass = string.Empty;
        private string pjlPass = string.Empty;
        private string remoteConfigPass = string.Empty;
        /// <summary>
        /// Both SNMPv1/v2 communities start at the default and fall back to it when set to null or
        /// empty.
        /// </summary>
        private string snmpReadCommunity = DefaultSnmpV1V2CommunityName;
        private string snmpReadWriteCommunity = DefaultSnmpV1V2CommunityName;
        private string snmpV3Username = string.Empty;
        private string snmpV3AuthenticationPass = string.Empty;
        private SnmpV3AuthenticationProtocolType snmpV3AuthenticationProto = SnmpV3AuthenticationProtocolType.MD5;
        /// <summary>
        /// The SNMPv3 context has a fixed non-empty default; setting it to null throws.
        /// </summary>
        private string snmpV3Context = "Jetdirect";
        private string snmpV3PrivacyPass = string.Empty;
        private SnmpV3PrivacyProtocolType snmpV3PrivacyProto = SnmpV3PrivacyProtocolType.DES;
        /// <summary>
        /// The admin user name defaults to "admin"; its setter has no null check.
        /// </summary>
        private string unifiedUser = "admin";
        private string webServicesUserName = string.Empty;

        /// <summary>
        /// Password used to authenticate with the device.
        /// </summary>
        private string unifiedPass = string.Empty;
        /// <summary>
        /// The unguarded fields (admin and web services credentials) can become null through their
        /// setters.
        /// </summary>
        private string webServicesPassword = string.Empty;

        /// <summary>
        /// Enumerates the statuses a set of credentials can be in.
        /// </summary>
        public enum NetLibCredentialStatus
        {
            /// <summary>
            /// Credentials have not attempted any operations (untried)
            /// </summary>
            Untried,

            /// <summary>
            /// Credentials  have read access to the device
            /// </summary>
            Reading,

            /// <summary>
            /// Credentials do not have read access to the device
            /// </summary>
            NotReading,

            /// <summary>
            /// Credentials have write access to the device
            /// </summary>
            Writing,

            /// <summary>
            /// Credentials do not have write access to the device
            /// </summary>
            NotWriting,

            /// <summary>
            /// Credentials are actively verifying other credentials.
            /// </summary>
            Validating
        }

        /// <summary>
        /// Enumerates the SNMP V3 protocol authentication types.
        /// </summary>
        public enum SnmpV3AuthenticationProtocolType
        {
            /// <summary>
            /// The md5 authentication type.
            /// </summary>
            MD5,

            /// <summary>
            /// The sha authentication type.
            /// </summary>
            SHA,

            /// <summary>
            /// The sha256 authentication type.
            /// </summary>
            SHA256,

            /// <summary>
            /// The sha384 authentication type.
            /// </summary>
            SHA384,

            /// <summary>
            /// The sha512 authentication type.
            /// </summary>
            SHA512
        }

        /// <summary>
        /// Enumerates the SNMP V3 protocol privacy types.
        /// </summary>
        public enum SnmpV3PrivacyProtocolType
        {
            /// <summary>
            /// The des privacy type.
            /// </summary>
            DES,

            /// <summary>
            /// The aes privacy type.
            /// </summary>
            AES,

            /// <summary>
            /// The aes256 privacy type.
            /// </summary>
            AES256
        }
        #region Accessors

        /// <summary>
        /// Gets or sets the subject alternative name attribute(s) to use in the certificate request. (SNMP, SSL)
        /// </summary>
        public List<string> SubjectAlternativeNames { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the status of the SNMPv1/v2 credentials
        /// </summary>
        public NetLibCredentialStatus SnmpV1V2ReadStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the SNMPv1/v2 credentials for read/write
        /// </summary>
        public NetLibCredentialStatus SnmpV1V2ReadWriteReadStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the SNMPv1/v2 credentials for read/write
        /// </summary>
        public NetLibCredentialStatus SnmpV1V2ReadWriteWriteStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the SNMPv3 credentials
        /// </summary>
        public NetLibCredentialStatus SnmpV3Status { get; set; }

        /// <summary>
        /// Gets or sets the status of the admin single passwords
        /// </summary>
        public NetLibCredentialStatus AdminStatus { get; set; }

        /// <summary>
        /// Gets or sets the bootLoader password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string BootLoaderPassword
        {
            get { return bootLoaderPass; }
            set
            {
                AssertOnInvalidCredential(value, "BootLoaderPassword is null");
                bootLoaderPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the cryptoDisk password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string CryptoDiskPassword
        {
            get { return cryptoDiskPass; }
            set
            {
                AssertOnInvalidCredential(value, "CryptoDiskPassword is null");
                cryptoDiskPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the file system password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string FileSystemPassword
        {
            get { return fileSystemPass; }
            set
            {
                AssertOnInvalidCredential(value, "FileSystemPassword is null");
                fileSystemPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the OAuth token.
        /// </summary>
        public string OAuthToken { get; set; }

        /// <summary>
        /// Gets or sets the pjl password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string PjlPassword
        {
            get { return pjlPass; }
            set
            {
                AssertOnInvalidCredential(value, "PjlPassword is null");
                pjlPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the remoteConfig password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string RemoteConfigPassword
        {
            get { return remoteConfigPass; }
            set
            {
                AssertOnInvalidCredential(value, "RemoteConfigPassword is null");
                remoteConfigPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the SNMPv1v2 read community name used to authenticate with the device
        /// </summary>
        public string SnmpReadCommunityName
        {
            get { return snmpReadCommunity; }
            // Null or empty falls back to "public", so this property never returns null or empty.
            set { snmpReadCommunity = string.IsNullOrEmpty(value) ? DefaultSnmpV1V2CommunityName : value; }
        }

        /// <summary>
        /// Gets or sets the SNMPv1v2 read/write community name used to authenticate with the device
        /// </summary>
        public string SnmpReadWriteCommunityName
        {
            get { return snmpReadWriteCommunity; }
            set { snmpReadWriteCommunity = string.IsNullOrEmpty(value) ? DefaultSnmpV1V2CommunityName : value; }
        }

        /// <summary>
        /// Indicates whether this credentials object contains SNMPv3 credentials
        /// </summary>
        public bool HasSnmpV3Credentials
        {
            get
            {
                // All three values must be non-empty. The Length calls rely on the setters
                // rejecting null.
                return (SnmpV3AuthenticationPassword.Length > 0)
                       && (SnmpV3PrivacyPassword.Length > 0)
                       && (SnmpV3Username.Length > 0);
            }
        }

        /// <summary>
        /// Gets or sets the SNMPv3 username used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string SnmpV3Username
        {
            get { return snmpV3Username; }
            set
            {
                AssertOnInvalidCredential(value, "SnmpV3Username is null");
                snmpV3Username = value;
            }
        }

        /// <summary>
        /// Gets or sets the SNMPv3 user authentication password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string SnmpV3AuthenticationPassword
        {
            get { return snmpV3AuthenticationPass; }
            set
            {
                AssertOnInvalidCredential(value, "SnmpV3AuthenticationPassword is null");
                snmpV3AuthenticationPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the SNMPv3 user authentication protocol used to authenticate with the device
        /// </summary>
        public SnmpV3AuthenticationProtocolType SnmpV3AuthenticationProtocol
        {
            get { return snmpV3AuthenticationProto; }
            set { snmpV3AuthenticationProto = value; }
        }

        /// <summary>
        /// Gets or sets the SNMPv3 user privacy password used to authenticate with the device
        /// </summary>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when this property is set to a null value.
        /// </exception>
        public string SnmpV3PrivacyPassword
        {
            get { return snmpV3PrivacyPass; }
            set
            {
                AssertOnInvalidCredential(value, "SnmpV3PrivacyPassword is null");
                snmpV3PrivacyPass = value;
            }
        }

        /// <summary>
        /// Gets or sets the SNMPv3 user privacy protocol
        /// </summary>
        public SnmpV3PrivacyProtocolType SnmpV3PrivacyProtocol
        {
            get { return snmpV3PrivacyProto; }
            set { snmpV3PrivacyProto = value; }
        }

        /// <summary>
        /// Gets or sets the admin password used to authenticate with the device
        /// </summary>
        public string AdminPassword
        {
            get { return unifiedPass; }
            // Unlike the guarded passwords, null is accepted here.
            set { unifiedPass = value; }
        }

        /// <summary>
        /// Gets or sets the admin name used to authenticate with the device
        /// </summary>
        public string AdminUserName
        {
            get { return unifiedUser; }
            set { unifiedUser = value; }
        }

        /// <summary>
        /// Gets or sets the Web services password passed to device.
        /// </summary>
        public string WebServicesPassword
        {
            get { return webServicesPassword; }
            set { webServicesPassword = value; }
        }

        /// <summary>
        /// Gets or sets the Web services username passed to device.
        /// </summary>
        public string WebServicesUserName
        {
            get { return webServicesUserName; }
            set { webServicesUserName = value; }
        }

        /// <summary>
        /// Gets or sets the snmpv3 context name used to authenticate with the device
        /// </summary>
        public string SnmpV3ContextName
        {
            get { return snmpV3Context; }
            set
            {
                AssertOnInvalidCredential(value, "SnmpV3ContextName is null");
                // Rejects null, but an empty context name is accepted.
                snmpV3Context = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to fail when set or get is tried with untrusted TLS certificate.
        /// </summary>
        public bool RequireValidTLSCertificate { get; set; } = false;

        #endregion Accessors

        /// <summary>
        /// Initializes a new instance of the NetLibDeviceCredentials class.
        /// </summary>
        public NetLibDeviceCredentials()
        {
        }

        #region Constructors

        /// <summary>
        /// Initializes a deepcopy of the specified credentials.
        /// </summary>
        /// <param name="creds">Creds to deep copy</param>
        public NetLibDeviceCredentials(NetLibDeviceCredentials creds)
        {
            // A null source leaves this instance with the default values.
            if (creds != null)
            {
                // Fields are copied directly, bypassing the setter checks and the community
                // fallback; strings are immutable, so sharing them is harmless.
                this.bootLoaderPass = creds.bootLoaderPass;
                this.cryptoDiskPass = creds.cryptoDiskPass;
                this.fileSystemPass = creds.fileSystemPass;
                this.OAuthToken = creds.OAuthToken;
                this.pjlPass = creds.pjlPass;
                this.remoteConfigPass = creds.remoteConfigPass;
                this.RequireValidTLSCertificate = creds.RequireValidTLSCertificate;
                this.snmpReadCommunity = creds.snmpReadCommunity;
                this.snmpReadWriteCommunity = creds.snmpReadWriteCommunity;
                this.snmpV3AuthenticationPass = creds.snmpV3AuthenticationPass;
                this.snmpV3AuthenticationProto = creds.snmpV3AuthenticationProto;
                this.snmpV3Context = creds.snmpV3Context;
                this.snmpV3PrivacyPass = creds.snmpV3PrivacyPass;
                this.snmpV3PrivacyProto = creds.snmpV3PrivacyProto;
                this.snmpV3Username = creds.snmpV3Username;
                this.unifiedUser = creds.unifiedUser;
                this.unifiedPass = creds.unifiedPass;
                this.webServicesUserName = creds.webServicesUserName;
                this.webServicesPassword = creds.webServicesPassword;
                this.SnmpV1V2ReadStatus = creds.SnmpV1V2ReadStatus;
                this.SnmpV1V2ReadWriteReadStatus = creds.SnmpV1V2ReadWriteReadStatus;
                this.SnmpV1V2ReadWriteWriteStatus = creds.SnmpV1V2ReadWriteWriteStatus;
                this.SnmpV3Status = creds.SnmpV3Status;
                this.AdminStatus = creds.AdminStatus;
                // A new list is made so the copies do not share the subject alternative names; a
                // null source list would make this throw.
                this.SubjectAlternativeNames = new List<string>(creds.SubjectAlternativeNames);
            }
        }
        #endregion

        /// <summary>
        /// Throws an exception if the credential to be set is null
        /// </summary>
        /// <param name="credential">The credential we are assigning to a property</param>
        /// <param name="message">The message to include in the thrown exception</param>
        /// <exception cref="EapInvalidSnmpV3CredentialsException">
        /// Thrown when the credential to be set is null.
        /// </exception>
        private void AssertOnInvalidCredential(object credential, string message)
        {
            if (credential == null)
            {
                // This exception type is used for every guarded credential, not only the SNMPv3
                // ones.
                throw new EapInvalidSnmpV3CredentialsException(message);
            }
        }
    }
}
