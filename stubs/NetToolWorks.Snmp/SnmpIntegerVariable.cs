// Stand-in for NetToolWorks.Snmp: a variable of SMI type Integer.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Integer variable.
    /// </summary>
    public class SnmpIntegerVariable : SnmpVariable
    {
        public SnmpIntegerVariable(string objectIdentifier, int value) : base(objectIdentifier, SnmpVariableType.Integer)
        {
            this.Value = value;
        }

        public int Value { get; set; }

        public override object GetObjectValue()
        {
            return this.Value;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.EncodeInteger((byte)this.Type, this.Value);
        }
    }
}
