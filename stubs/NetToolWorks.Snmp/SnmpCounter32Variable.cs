// Stand-in for NetToolWorks.Snmp: a variable of SMI type Counter32.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Counter32 variable.
    /// </summary>
    public class SnmpCounter32Variable : SnmpVariable
    {
        public SnmpCounter32Variable(string objectIdentifier, uint value) : base(objectIdentifier, SnmpVariableType.Counter32)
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
