using NetToolWorks.Snmp.Management;
using System.Net;

namespace EapNetworkLib
{
    /// <summary>
    /// Snmp Protocol Version 1 implementation of the generic Snmp manager.
    /// </summary>
    public class SnmpNtwV1Manager : SnmpNtwManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// The local endpoint goes to the library factory, which owns the socket the manager uses.
        /// </summary>
        public SnmpNtwV1Manager(
            string community,
            IPEndPoint localEndPoint)
        {
            Manager =
                Factory.GetVersion1Manager(
                                          community,
                                          localEndPoint);
        }
    }
}
