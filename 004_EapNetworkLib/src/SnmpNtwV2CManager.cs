using NetToolWorks.Snmp.Management;
using System.Net;

namespace EapNetworkLib
{
    /// <summary>
    /// Snmp Protocol Version 2C implementation of the generic Snmp manager.
    /// </summary>
    public class SnmpNtwV2CManager : SnmpNtwManagerBase, IEapSnmpProtocolManager
    {
        /// <summary>
        /// The local endpoint goes to the library factory, which owns the socket the manager uses.
        /// </summary>
        public SnmpNtwV2CManager(
            string community,
            IPEndPoint localEndPoint)
        {
            Manager =
                Factory.GetVersion2CManager(
                                           community,
                                           localEndPoint);
        }
    }
}
