// Stand-in for NetToolWorks.Snmp: a variable binding of type NoSuchInstance, which carries no value.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP NoSuchInstance variable binding.
    /// </summary>
    public class SnmpNoSuchInstanceExceptionVariable : SnmpVariable
    {
        public SnmpNoSuchInstanceExceptionVariable(string objectIdentifier) : base(objectIdentifier, SnmpVariableType.NoSuchInstance)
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
