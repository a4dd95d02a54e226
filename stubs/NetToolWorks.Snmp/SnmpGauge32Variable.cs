// Stand-in for NetToolWorks.Snmp: a variable of SMI type Gauge32.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Gauge32 variable.
    /// </summary>
    public class SnmpGauge32Variable : SnmpVariable
    {
        public SnmpGauge32Variable(string objectIdentifier, uint value) : base(objectIdentifier, SnmpVariableType.Gauge32)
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
