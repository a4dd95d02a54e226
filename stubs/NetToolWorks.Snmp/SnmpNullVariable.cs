// Stand-in for NetToolWorks.Snmp: a variable binding of type Null, which carries no value.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Null variable binding.
    /// </summary>
    public class SnmpNullVariable : SnmpVariable
    {
        public SnmpNullVariable(string objectIdentifier) : base(objectIdentifier, SnmpVariableType.Null)
        {
        }

        public override object GetObjectValue()
        {
            return null;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.Tlv((byte)this.Type, new byte[0]);
        }
    }
}
