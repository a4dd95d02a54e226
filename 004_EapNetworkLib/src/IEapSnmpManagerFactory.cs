/*
 * Creates an SNMP protocol manager for a device in one of three protocol versions.
 */
using System.Net;
using NetToolWorks.Snmp;

namespace EapNetworkLib
{
    public interface IEapSnmpManagerFactory
    {
		IEapSnmpProtocolManager GetVersion1Manager(DeviceAddress device, string community, IPEndPoint localEndPoint, string oauthToken);

        IEapSnmpProtocolManager GetVersion2CManager(DeviceAddress device, string community, IPEndPoint localEndPoint, string oauthToken);

        /// <summary>
        /// Version 3 replaces the community string with a user name, authentication and privacy
        /// passwords and algorithms, and a context.
        /// </summary>
        IEapSnmpProtocolManager GetVersion3Manager(DeviceAddress device, string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context, IPEndPoint localEndPoint, string oauthToken);
    }
}
