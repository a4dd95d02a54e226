// Stand-in for NetToolWorks.Snmp: a variable of SMI type UnsignedInteger.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP UnsignedInteger variable.
    /// </summary>
    public class SnmpUnsignedIntegerVariable : SnmpVariable
    {
        public SnmpUnsignedIntegerVariable(string objectIdentifier, uint value) : base(objectIdentifier, SnmpVariableType.UnsignedInteger)
        {
            this.Value = value;
        }

        public uint Value { get; set; }

        public override object GetObjectValue()
        {
            return this.Value;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.EncodeUnsigned((byte)this.Type, this.Value);
        }
    }
}
