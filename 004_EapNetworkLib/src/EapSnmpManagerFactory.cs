using NetToolWorks.Snmp;
using NetToolWorks.Snmp.Management;
using System.IO;
using System.Net;

namespace EapNetworkLib
{
    /// <summary>
    /// This class serves as a factory for instantiating specific snmp protocol managers, providing
    /// a context where all SNMP protocol versions can be created.
    /// </summary>
    public class EapSnmpManagerFactory : IEapSnmpManagerFactory
    {
        /// <summary>
        /// One shared instance, so the library's Error and DecodeError handlers below are attached
        /// only once.
        /// </summary>
        public static readonly EapSnmpManagerFactory Instance = new EapSnmpManagerFactory();

        private EapSnmpManagerFactory()
        {
            ManagerFactory.Error += ManagerFactoryError;
            ManagerFactory.DecodeError += ManagerFactoryDecodeError;
        }

        /// <summary>
        /// Gets a SNMP V1 manager for a given device.  The device is used to determined which type of
        /// underlying communications protocol is used.
        /// </summary>
        /// <param name="device">The IP address of the device in question.  This parameter is used to determine the underlying
        /// SNMP communications protocol.</param>
        /// <param name="community">Community name</param>
        /// <param name="localEndPoint">Local end point</param>
        /// <param name="oauthToken">OAuth token used for WPP devices</param>
        /// <returns>A SNMP V1 protocol manager.</returns>
        public IEapSnmpProtocolManager GetVersion1Manager(DeviceAddress device, string community, IPEndPoint localEndPoint, string oauthToken)
        {
            // The order of checks matters: an address is tested as a smart device first, then as a
            // WPP device, and any other address falls back to plain UDP.
            if (DeviceAddress.IsSmartDevice(device.HostAddress))
            {
                return new SnmpUsbV1Manager(community);
            }
            else if (DeviceAddress.IsWppDevice(device.HostAddress))
            {
                // Only the WPP managers receive the OAuth token; the USB and UDP managers ignore
                // it.
                return new SnmpWppV1Manager(community, oauthToken);
            }
            else
            {
                // The localEndPoint parameter is not passed to any of these managers.
                return new SnmpUdpV1Manager(community);
            }
        }

        /// <summary>
        /// Gets a SNMP V2C manager for a given device.  The device is used to determined which type of
        /// underlying communications protocol is used.
        /// </summary>
        /// <param name="device">The IP address of the device in question.  This parameter is used to determine the underlying
        /// SNMP communications protocol.</param>
        /// <param name="community">Community name</param>
        /// <param name="localEndPoint">Local end point</param>
        /// <param name="oauthToken">OAuth token used for WPP devices</param>
        /// <returns>A SNMP V2C protocol manager.</returns>
        public IEapSnmpProtocolManager GetVersion2CManager(DeviceAddress device, string community, IPEndPoint localEndPoint, string oauthToken)
        {
            if (DeviceAddress.IsSmartDevice(device.HostAddress))
            {
                return new SnmpUsbV2CManager(community);
            }
            else if (DeviceAddress.IsWppDevice(device.HostAddress))
            {
                return new SnmpWppV2CManager(community, oauthToken);
            }
            else
            {
                return new SnmpUdpV2CManager(community);
            }
        }

        /// <summary>
        /// Gets a SNMP V3 manager for a given device.  The device is used to determined which type of
        /// underlying communications protocol is used.
        /// </summary>
        /// <param name="device">The IP address of the device in question.  This parameter is used to determine the underlying
        /// SNMP communications protocol.</param>
        /// <param name="username">The user identifier used for authenticating the SNMP message</param>
        /// <param name="authenticationPassword">The password string used for message authentication</param>
        /// <param name="authenticationAlgorithm">The algorithm prescribed to calculate a message's authentication key</param>
        /// <param name="privacyPassword">The password string used for message privacy</param>
        /// <param name="privacyAlgorithm">The algorithm prescribed to calculate a message's privacy key</param>
        /// <param name="context">Contains additional information necessary to resolve the context of the SNMP request PDU</param>
        /// <param name="localEndPoint">Local end point</param>
        /// <param name="oauthToken">OAuth token used for WPP devices</param>
        /// <returns>A SNMP V3 protocol manager.</returns>
        public IEapSnmpProtocolManager GetVersion3Manager(DeviceAddress device, string username, string authenticationPassword, SnmpAuthenticationAlgorithm authenticationAlgorithm, string privacyPassword, SnmpPrivacyAlgorithm privacyAlgorithm, SnmpContextInformation context, IPEndPoint localEndPoint, string oauthToken)
        {
            // Selects the transport with the same order of checks as the v1 and v2c methods, so
            // one address always uses the same transport whatever the SNMP version.
            if (DeviceAddress.IsSmartDevice(device.HostAddress))
            {
                return new SnmpUsbV3Manager(username,
                                            authenticationPassword,
                                            authenticationAlgorithm,
                                            privacyPassword,
                                            privacyAlgorithm,
                                            context);
            }
            else if (DeviceAddress.IsWppDevice(device.HostAddress))
            {
                return new SnmpWppV3Manager(username,
                                            authenticationPassword,
                                            authenticationAlgorithm,
                                            privacyPassword,
                                            privacyAlgorithm,
                                            context,
                                            oauthToken);
            }
            else
            {
                return new SnmpUdpV3Manager(username,
                                            authenticationPassword,
                                            authenticationAlgorithm,
                                            privacyPassword,
                                            privacyAlgorithm,
                                            context);
            }
        }

        /// <summary>
        /// Event triggered when an unhandled general exception is thrown.
        /// </summary>
        /// <param name="sender">Source of the error event.</param>
        /// <param name="e">Details about the exception.</param>
        public static void ManagerFactoryError(object sender, ErrorEventArgs e)
        {
            // Receives library-level IO errors that occur outside any single request and only logs
            // them; nothing is rethrown to callers.
            var exception = e.GetException();

            EapLog.EapNetworkLibLog.ErrorFormat("Snmp.ManagerFactoryError: encountered IO exception");
            EapLog.EapNetworkLibLog.Error(exception.Message);
        }

        /// <summary>
        /// Event triggered when a PDU decode error exception is thrown.
        /// </summary>
        /// <param name="sender">Source of the error event.</param>
        /// <param name="e">Details about the exception.</param>
        public static void ManagerFactoryDecodeError(object sender, DecodeErrorEventArgs e)
        {
            // Receives failures to decode a PDU and only logs them; nothing is rethrown to
            // callers.
            var exception = e.GetException();

            EapLog.EapNetworkLibLog.ErrorFormat("Snmp.ManagerFactoryDecodeError: encountered decode exception");
            EapLog.EapNetworkLibLog.Error(exception.Message);
        }
    }
}
