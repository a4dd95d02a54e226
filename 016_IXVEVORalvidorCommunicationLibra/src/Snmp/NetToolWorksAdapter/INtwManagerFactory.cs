/*
 * Supplies protocol managers bound to a local endpoint: versions 1 and 2c from a community string,
 * version 3 from a credential object.
 */
using System.Net;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal interface INtwManagerFactory
    {
        ISnmpProtocolManager GetVersion1Manager(string community, IPEndPoint localEndPoint);
        ISnmpProtocolManager GetVersion2CManager(string community, IPEndPoint localEndPoint);
        ISnmpProtocolManager GetVersion3Manager(SnmpV3Credential version3Credential, IPEndPoint localEndPoint);
    }
}
