// Stand-in for NetToolWorks.Snmp: the context (contextEngineID, contextName) of an SNMPv3 scoped PDU.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// SNMPv3 context of a scoped PDU.
    /// </summary>
    public class SnmpContextInformation
    {
        public SnmpContextInformation()
        {
            this.Name = string.Empty;
        }

        public string Name { get; set; }

        public byte[] EngineID { get; set; }
    }
}
