// Stand-in for NetToolWorks.Snmp: a variable binding of type EndOfMibView, which carries no value.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP EndOfMibView variable binding.
    /// </summary>
    public class SnmpEndOfMibViewExceptionVariable : SnmpVariable
    {
        public SnmpEndOfMibViewExceptionVariable(string objectIdentifier) : base(objectIdentifier, SnmpVariableType.EndOfMibView)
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
