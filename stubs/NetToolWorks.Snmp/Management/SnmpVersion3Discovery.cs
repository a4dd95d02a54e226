// Stand-in for NetToolWorks.Snmp.Management: SNMPv3 engine discovery (RFC 3414 section 4).
using System.Net;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Discovers an agent's authoritative engine with an unauthenticated reportable request.
    /// </summary>
    public class SnmpVersion3Discovery
    {
        private readonly SnmpTransport transport;

        public SnmpVersion3Discovery() : this(null)
        {
        }

        public SnmpVersion3Discovery(IPEndPoint localEndPoint)
        {
            this.transport = new SnmpTransport(localEndPoint);
        }

        /// <summary>Discovers the engine of the agent at address:port; throws SnmpManagementException on timeout.</summary>
        public SnmpVersion3DiscoveryResult Discover(string address, SnmpUser user, int port, int timeout, SnmpContextInformation context)
        {
            SnmpAuthoritiveEngineInformation engine = this.transport.DiscoverEngine(this.transport.Resolve(address, port), timeout);
            return new SnmpVersion3DiscoveryResult(context != null && context.EngineID != null ? context.EngineID : engine.EngineID);
        }

        public void Close()
        {
            this.transport.Dispose();
        }
    }
}
