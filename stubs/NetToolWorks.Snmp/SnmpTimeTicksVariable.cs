// Stand-in for NetToolWorks.Snmp: a variable of SMI type TimeTicks.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP TimeTicks variable.
    /// </summary>
    public class SnmpTimeTicksVariable : SnmpVariable
    {
        public SnmpTimeTicksVariable(string objectIdentifier, uint value) : base(objectIdentifier, SnmpVariableType.TimeTicks)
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
