// Stand-in for NetToolWorks.Snmp.Management: what SNMPv3 discovery learnt about an agent.
namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// The context engine id to use with the discovered agent.
    /// </summary>
    public class SnmpVersion3DiscoveryResult
    {
        internal SnmpVersion3DiscoveryResult(byte[] contextEngineId)
        {
            this.ContextEngineID = contextEngineId;
        }

        public byte[] ContextEngineID { get; }
    }
}
