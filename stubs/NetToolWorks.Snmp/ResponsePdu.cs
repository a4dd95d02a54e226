// Stand-in for NetToolWorks.Snmp: the Response-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The Response-PDU.
    /// </summary>
    public class ResponsePdu : PduBase
    {
        public ResponsePdu() : base(PduType.Response)
        {
        }
    }
}
