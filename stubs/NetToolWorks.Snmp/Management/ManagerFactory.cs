// Stand-in for NetToolWorks.Snmp.Management: creates SNMP managers and reports what they could not decode.
using System;
using System.IO;
using System.Net;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Creates managers for SNMPv1, v2c and v3. Without a local end point a manager binds to any IPv4 address.
    /// </summary>
    public class ManagerFactory
    {
        /// <summary>Raised when a manager receives data that is not a decodable SNMP message.</summary>
        public static event EventHandler<DecodeErrorEventArgs> DecodeError;

        /// <summary>Raised on a network error a manager recovers from.</summary>
        public static event EventHandler<ErrorEventArgs> Error;

        public IManager GetVersion1Manager(string community)
        {
            return this.GetVersion1Manager(community, null);
        }

        public IManager GetVersion1Manager(string community, IPEndPoint localEndPoint)
        {
            return new UdpManager(0, community, localEndPoint);
        }

        public IManager GetVersion2CManager(string community)
        {
            return this.GetVersion2CManager(community, null);
        }

        public IManager GetVersion2CManager(string community, IPEndPoint localEndPoint)
        {
            return new UdpManager(1, community, localEndPoint);
        }

        public IManager GetVersion3Manager(string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context)
        {
            return this.GetVersion3Manager(username, authenticationPassword, authenticationAlgorithm, privacyPassword, privacyAlgorithm, context, null);
        }

        public IManager GetVersion3Manager(string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context, IPEndPoint localEndPoint)
        {
            var user = new SnmpUser(username, authenticationPassword, privacyPassword, authenticationAlgorithm, privacyAlgorithm);
            return new UdpManager(user, context, localEndPoint);
        }

        internal static void OnDecodeError(DecodeErrorEventArgs args)
        {
            DecodeError?.Invoke(null, args);
        }

        internal static void OnError(ErrorEventArgs args)
        {
            Error?.Invoke(null, args);
        }
    }
}
