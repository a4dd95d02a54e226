// Stand-in for NetToolWorks.Snmp: a variable of SMI type OctetString (octets, also readable as a UTF-8 string).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP OctetString variable.
    /// </summary>
    public class SnmpOctetStringVariable : SnmpVariable
    {
        public SnmpOctetStringVariable(string objectIdentifier, string value) : this(objectIdentifier, ToBytes(value))
        {
        }

        public SnmpOctetStringVariable(string objectIdentifier, byte[] value) : base(objectIdentifier, SnmpVariableType.OctetString)
        {
            this.ValueByteArray = Copy(value);
        }

        private string text;

        /// <summary>Gets the octets as a UTF-8 string, or the text a caller set (a decoded form of the octets).</summary>
        public string Value
        {
            get { return this.text ?? FromBytes(this.ValueByteArray); }
            set { this.text = value; }
        }

        public byte[] ValueByteArray { get; set; }

        public override object GetObjectValue()
        {
            return this.Value;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.Tlv((byte)this.Type, this.ValueByteArray);
        }
    }
}
