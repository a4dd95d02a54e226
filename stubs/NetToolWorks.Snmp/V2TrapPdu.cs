// Stand-in for NetToolWorks.Snmp: the SNMPv2-Trap-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The SNMPv2-Trap-PDU.
    /// </summary>
    public class V2TrapPdu : PduBase
    {
        public V2TrapPdu() : base(PduType.V2Trap)
        {
        }
    }
}
