// Stand-in for NetToolWorks.Snmp: a variable binding of type NoSuchObject, which carries no value.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP NoSuchObject variable binding.
    /// </summary>
    public class SnmpNoSuchObjectExceptionVariable : SnmpVariable
    {
        public SnmpNoSuchObjectExceptionVariable(string objectIdentifier) : base(objectIdentifier, SnmpVariableType.NoSuchObject)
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
