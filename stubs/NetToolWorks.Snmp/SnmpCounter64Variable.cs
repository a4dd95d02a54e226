// Stand-in for NetToolWorks.Snmp: a variable of SMI type Counter64.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP Counter64 variable.
    /// </summary>
    public class SnmpCounter64Variable : SnmpVariable
    {
        public SnmpCounter64Variable(string objectIdentifier, ulong value) : base(objectIdentifier, SnmpVariableType.Counter64)
        {
            this.Value = value;
        }

        public ulong Value { get; set; }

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
