using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpVar
    //
    /// <summary>
    /// One SNMP variable: an OID with either a typed value or the error the device gave for it.
    /// It is both a request item (OID only) and a result item.
    /// </summary>
    //======================================================================================
    public class SnmpVar
    {
        private string oid;
        private SnmpValueType type;
        private object value;
        private byte[] valueBytes;
        private SnmpErrorType error;

        /// <summary>
        /// A request variable: the OID alone, with no value.
        /// </summary>
        public SnmpVar(string oid)
            : this(oid, SnmpValueType.Null, null)
        {
        }

        /// <summary>
        /// A result variable for an OID that the device answered with an error.
        /// </summary>
        public SnmpVar(string oid, SnmpErrorType error)
            : this(oid, SnmpValueType.Error, null)
        {
            this.error = error;
        }

        /// <summary>
        /// A variable with a typed value.
        /// </summary>
        public SnmpVar(string oid, SnmpValueType type, object value)
        {
            this.Oid = oid;
            this.type = type;
            this.value = value;
            this.error = SnmpErrorType.NoError;
        }

        /// <summary>
        /// A variable with a string value and the raw bytes it was decoded from (octet strings).
        /// </summary>
        public SnmpVar(string oid, SnmpValueType type, string value, byte[] valueBytes)
            : this(oid, type, value)
        {
            this.valueBytes = valueBytes;
        }

        /// <summary>
        /// Gets or sets the OID in dotted form; a leading dot is dropped so that ".1.3.6" and
        /// "1.3.6" name the same variable.
        /// </summary>
        public string Oid
        {
            get { return this.oid; }
            set { this.oid = value == null ? null : value.TrimStart('.'); }
        }

        /// <summary>
        /// Gets the type of the value; Error when the device answered with an error.
        /// </summary>
        public SnmpValueType Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets the value: a string for octet strings, the number for numeric types, null when unset.
        /// </summary>
        public object Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets the raw bytes of an octet string value, or null for other types.
        /// </summary>
        public byte[] ValueBytes
        {
            get { return this.valueBytes; }
        }

        /// <summary>
        /// Gets the error the device gave for this OID; NoError for a value.
        /// </summary>
        public SnmpErrorType Error
        {
            get { return this.error; }
        }

        public override string ToString()
        {
            return this.error == SnmpErrorType.NoError
                ? this.oid + " = " + (this.value == null ? "" : this.value.ToString())
                : this.oid + " : " + this.error;
        }
    }
}
