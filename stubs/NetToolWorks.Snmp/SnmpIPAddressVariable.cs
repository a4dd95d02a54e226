// Stand-in for NetToolWorks.Snmp: a variable of SMI type IPAddress.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// An SNMP IPAddress variable.
    /// </summary>
    public class SnmpIPAddressVariable : SnmpVariable
    {
        public SnmpIPAddressVariable(string objectIdentifier, string value) : base(objectIdentifier, SnmpVariableType.IPAddress)
        {
            this.Value = value;
        }

        public string Value { get; set; }

        public override object GetObjectValue()
        {
            return this.Value;
        }

        internal override byte[] EncodeValue()
        {
            return Ber.Tlv((byte)this.Type, IPAddressBytes(this.Value));
        }
    }
}
