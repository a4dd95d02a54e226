// Stand-in for NetToolWorks.Snmp: the GetRequest-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The GetRequest-PDU.
    /// </summary>
    public class GetPdu : PduBase
    {
        public GetPdu() : base(PduType.Get)
        {
        }
    }
}
