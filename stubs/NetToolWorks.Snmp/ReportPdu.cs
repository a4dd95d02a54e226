// Stand-in for NetToolWorks.Snmp: the Report-PDU (RFC 3416).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The Report-PDU.
    /// </summary>
    public class ReportPdu : PduBase
    {
        public ReportPdu() : base(PduType.Report)
        {
        }
    }
}
