// Stand-in for NetToolWorks.Snmp: the SNMPv1 Trap-PDU (RFC 1157).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The SNMPv1 Trap-PDU: enterprise, agent address, generic and specific trap, time stamp and bindings.
    /// </summary>
    public class TrapPdu : PduBase
    {
        public TrapPdu() : base(PduType.Trap)
        {
        }

        public string Enterprise { get; set; }

        public string AgentAddress { get; set; }

        public int GenericTrap { get; set; }

        public int SpecificTrap { get; set; }

        public uint TimeStamp { get; set; }

        internal override byte[] Encode()
        {
            return Ber.Tlv(
                (byte)this.Type,
                Ber.Tlv(Ber.ObjectIdentifier, Ber.EncodeOid(this.Enterprise)),
                Ber.Tlv((byte)SnmpVariableType.IPAddress, SnmpVariable.IPAddressBytes(this.AgentAddress)),
                Ber.EncodeInteger(Ber.Integer, this.GenericTrap),
                Ber.EncodeInteger(Ber.Integer, this.SpecificTrap),
                Ber.EncodeUnsigned((byte)SnmpVariableType.TimeTicks, this.TimeStamp),
                this.EncodeVariables());
        }

        internal override void DecodeContent(BerReader reader)
        {
            this.Enterprise = Ber.DecodeOid(reader.Read(Ber.ObjectIdentifier));
            this.AgentAddress = new System.Net.IPAddress(reader.Read((byte)SnmpVariableType.IPAddress)).ToString();
            this.GenericTrap = (int)reader.ReadInteger();
            this.SpecificTrap = (int)reader.ReadInteger();
            this.TimeStamp = (uint)Ber.DecodeUnsigned(reader.Read((byte)SnmpVariableType.TimeTicks));
            this.DecodeVariables(reader);
        }
    }
}
