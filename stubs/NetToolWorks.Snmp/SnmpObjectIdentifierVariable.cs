// Stand-in for NetToolWorks.Snmp: a variable of SMI type ObjectIdentifier.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP ObjectIdentifier variable.
    /// </summary>
    public class SnmpObjectIdentifierVariable : SnmpVariable
    {
        public SnmpObjectIdentifierVariable(string objectIdentifier, string value) : base(objectIdentifier, SnmpVariableType.ObjectIdentifier)
        {
            this.Value = value;
        }

        public string Value { get; set; }

        public override object GetObjectValue()
        {
            return this.Value;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.Tlv((byte)this.Type, Ber.EncodeOid(this.Value));
        }
    }
}
