// Stand-in for NetToolWorks.Snmp: the SetRequest-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The SetRequest-PDU.
    /// </summary>
    public class SetPdu : PduBase
    {
        public SetPdu() : base(PduType.Set)
        {
        }
    }
}
