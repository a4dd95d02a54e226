// Stand-in for NetToolWorks.Snmp: the GetNextRequest-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The GetNextRequest-PDU.
    /// </summary>
    public class GetNextPdu : PduBase
    {
        public GetNextPdu() : base(PduType.GetNext)
        {
        }
    }
}
