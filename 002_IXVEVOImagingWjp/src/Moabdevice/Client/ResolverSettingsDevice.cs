using System;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// Represents resolver settings for the device resolver.
    /// </summary>
    public class ResolverSettingsDevice : ResolverSettings
    {
        #region FIELDS

        /// <summary>
        /// The default credential uses the community string "public"; callers that need another
        /// community must replace it.
        /// </summary>
        private SnmpV1GetCredential deviceCredential = new SnmpV1GetCredential("public");
        /// <summary>
        /// Timeout in milliseconds, 1000 by default. No range check is made, so zero or a negative
        /// value is stored as given.
        /// </summary>
        private int snmpTimeout = 1000;
        /// <summary>
        /// Starts at zero, so by default no retries are made unless a caller sets this.
        /// </summary>
        private int snmpRetries;
        /// <summary>
        /// 161 is the standard SNMP agent port.
        /// </summary>
        private int snmpPort = 161;

        #endregion FIELDS

        #region PROPERTY

        /// <summary>
        /// This fixed string identifies the resolver method. Changing it breaks any lookup that
        /// matches on the name.
        /// </summary>
        public override string ResolverMethod
        {
            get
            {
                return "ResolverMethodDevice";
            }
        }

        /// <summary>
        /// Gets or sets Device snmp Credential.
        /// </summary>
        public SnmpV1GetCredential DeviceCredential
        {
            get { return deviceCredential; }
            set { deviceCredential = value; }
        }

        /// <summary>
        /// Gets or sets snmp timeout default is set to 1000 milliseconds.
        /// </summary>
        public int SnmpTimeout
        {
            get { return snmpTimeout; }
            set { snmpTimeout = value; }
        }

        /// <summary>
        /// Gets or sets snmp retries.
        /// </summary>
        public int SnmpRetries
        {
            get { return snmpRetries; }
            set { snmpRetries = value; }
        }

        /// <summary>
        /// Gets or sets Snmp Port default is set to 161.
        /// </summary>
        public int SnmpPort
        {
            get { return snmpPort; }
            set { snmpPort = value; }
        }
        #endregion PROPERTY

        #region CONSTRUCTORS

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ResolverSettingsDevice()
            : base()
        { }

        /// <summary>
        /// Constructor to initialize communication settings
        /// </summary>
        public ResolverSettingsDevice(SnmpV1GetCredential deviceCredential, Int32 snmpTimeout, Int32 snmpRetries, Int32 snmpPort)
            : base()
        {
            // Stored as given, so a null credential is kept. No timeout, retry or port range is
            // checked.
            this.deviceCredential = deviceCredential;
            this.snmpTimeout = snmpTimeout;
            this.snmpRetries = snmpRetries;
            this.snmpPort = snmpPort;
        }
        #endregion CONSTRUCTORS
    }
}
