// Stand-in for NetToolWorks.Snmp: the InformRequest-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The InformRequest-PDU.
    /// </summary>
    public class InformPdu : PduBase
    {
        public InformPdu() : base(PduType.Inform)
        {
        }
    }
}
