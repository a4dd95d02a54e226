// Stand-in for NetToolWorks.Snmp: the SNMPv3 header (global data and USM security parameters).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Header of an SNMPv3 message.
    /// </summary>
    public class SnmpMessageHeader
    {
        public SnmpMessageHeader()
        {
            this.MaxSize = 65507;
            this.AuthoritiveEngineInformation = new SnmpAuthoritiveEngineInformation();
            this.Context = new SnmpContextInformation();
            this.Username = string.Empty;
        }

        public int MessageID { get; set; }

        internal int MaxSize { get; set; }

        public SnmpMessageFlags MessageFlags { get; set; }

        public SnmpAuthoritiveEngineInformation AuthoritiveEngineInformation { get; set; }

        public string Username { get; set; }

        public SnmpAuthenticationAlgorithm AuthenticationAlgorithm { get; set; }

        public SnmpPrivacyAlgorithm PrivacyAlgorithm { get; set; }

        public SnmpContextInformation Context { get; set; }
    }
}
