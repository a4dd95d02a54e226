// Stand-in for NetToolWorks.Snmp: the GetBulkRequest-PDU (RFC 3416), whose non-repeaters and max-repetitions
// take the places of error-status and error-index.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The GetBulkRequest-PDU.
    /// </summary>
    public class GetBulkPdu : PduBase
    {
        public GetBulkPdu() : base(PduType.GetBulk)
        {
        }

        public int NonRepeaters
        {
            get { return (int)this.ErrorStatus; }
            set { this.ErrorStatus = (SnmpErrorStatus)value; }
        }

        public int MaxRepetitions
        {
            get { return this.ErrorIndex; }
            set { this.ErrorIndex = value; }
        }
    }
}
