// Stand-in for NetToolWorks.Snmp: a variable of SMI type Opaque (octets, also readable as a UTF-8 string).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Opaque variable.
    /// </summary>
    public class SnmpOpaqueVariable : SnmpVariable
    {
        public SnmpOpaqueVariable(string objectIdentifier, string value) : this(objectIdentifier, ToBytes(value))
        {
        }

        public SnmpOpaqueVariable(string objectIdentifier, byte[] value) : base(objectIdentifier, SnmpVariableType.Opaque)
        {
            this.ValueByteArray = Copy(value);
        }

        /// <summary>Gets the octets as a UTF-8 string.</summary>
        public string Value
        {
            get { return FromBytes(this.ValueByteArray); }
        }

        public byte[] ValueByteArray { get; }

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
