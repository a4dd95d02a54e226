namespace EapNetworkLib
{
    using System;
    using System.Linq;

    /// <summary>
    /// Wraps the data needed to set/retrieve SNMP values from a device
    /// </summary>
    public sealed class SnmpSetting : Setting
    {
        /// <summary>
        /// The number of times the SNMP call will be retired in case of an error
        /// </summary>
        public int TotalAttempts { get; set;} = 3;

        /// <summary>
        /// The OID to query or modify
        /// </summary>
        private string oid;

        /// <summary>
        /// The string-encoding type for the Value property.
        /// </summary>
        private SnmpOidType oidtype;

        /// <summary>
        /// The version to use for the SNMP calls
        /// </summary>
        private SnmpVersionType version;

        /// <summary>
        /// The SNMP get operation to perform
        /// </summary>
        private SnmpGetOperationType operation;

        /// <summary>
        ///  Used only when value is not string type. e.g. setting values for unknown & binary <see cref="SnmpSystemSetting.BinaryPagecount"/> artifacts
        /// </summary>
        private byte[] valueBytes;

        /// <summary>
        /// Contains all the timeout related settings
        /// </summary>
        private SnmpTimeout timeout;

        /// <summary>
        /// Every other constructor chains here. Unless overridden, a setting is SNMPv1, Get, type
        /// Null, with a 6000 ms timeout and a one-byte ValueByteArray.
        /// </summary>
        public SnmpSetting() : base()
        {
            // Starts as one zero byte rather than empty. The ValueByteArray setter still accepts
            // null.
            this.valueBytes = new byte[1];

            this.oidtype = SnmpOidType.Null;
            this.version = SnmpVersionType.SnmpVersion1;
            this.operation = SnmpGetOperationType.SnmpGet;

            this.timeout = SnmpTimeout.CreateWithMilliseconds(6000);
        }

        public SnmpSetting(string oid)
            : this() 
        {
            Oid = oid;
        }

        public SnmpSetting(string oid, SnmpOidType oidtype)
            : this(oid)
        {
            Oidtype = oidtype;
        }

        public SnmpSetting(string oid, SnmpOidType oidtype, string value)
            : this(oid, oidtype)
        {
            Value = value;
        }

        public SnmpSetting(string oid, SnmpVersionType version, SnmpOidType oidtype, string value)
            : this(oid, oidtype, value)
        {
            Version = version;
        }

        public SnmpSetting(string oid, SnmpOidType oidtype, bool verify, string value)
            : this(oid, oidtype, value)
        {
            Verify = verify;
        }

        public SnmpSetting(string oid, SnmpVersionType version, SnmpOidType oidtype, bool verify, string value)
            : this(oid, version, oidtype, value)
        {
            Verify = verify;
        }

        public SnmpTimeout Timeout
        {
            get { return timeout; }
            set
            {
                // Null is ignored, so Timeout is never null.
                if (value != null)
                {
                    timeout = value;
                }
            }
        }

        public string Oid
        {
            get { return oid; }
            set 
            { 
                oid = value;
                if (oid != null)
                {
                    oid = value.TrimStart('.');
                }
            }
        }

        public SnmpOidType Oidtype
        {
            get {return oidtype; }
            set { oidtype = value; }
        }

        public SnmpVersionType Version
        {
            get { return version; }
            set { version = value;}
        }

        public SnmpGetOperationType GetOperation
        {
            get { return operation; }
            set { operation = value; }
        }

        public byte[] ValueByteArray
        {
            get 
            { 
                return valueBytes; 
            }
            set
            {
                valueBytes = value;
            }
        }
    }
}
