using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // Snmpv3Args
    //
    /// <summary>
    /// The arguments of an SNMP version 3 request: the base settings and the USM credential,
    /// whose parts are read through the properties below.
    /// </summary>
    //======================================================================================
    public class Snmpv3Args : BaseSnmpArgs
    {
        private SnmpV3Credential cred;

        /// <summary>
        /// Gets or sets the SNMPv3 credential of the request.
        /// </summary>
        public SnmpV3Credential Cred
        {
            get { return this.cred; }
            set { this.cred = value; }
        }

        public string Username
        {
            get { return this.cred == null ? null : this.cred.SnmpUsername; }
        }

        public string AuthPassword
        {
            get { return this.cred == null ? null : this.cred.AuthPassword; }
        }

        public string PrivatePassword
        {
            get { return this.cred == null ? null : this.cred.PrivPassword; }
        }

        public SnmpV3AuthenticationProtocolType AuthProtocolType
        {
            get { return this.cred == null ? SnmpV3AuthenticationProtocolType.MD5 : this.cred.AuthProtocolType; }
        }

        public SnmpV3PrivacyProtocolType PrivacyProtocolType
        {
            get { return this.cred == null ? SnmpV3PrivacyProtocolType.DES : this.cred.PrivacyProtocolType; }
        }

        public string Context
        {
            get { return this.cred == null ? null : this.cred.Context; }
        }

        public override BaseSnmpArgs Clone(SnmpVar item)
        {
            Snmpv3Args clone = new Snmpv3Args();
            clone.cred = this.cred;
            return this.Clone(clone, item);
        }
    }
}
