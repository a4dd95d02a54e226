using System.Threading.Tasks;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines an SNMP V2C Manager.
    /// </summary>
    internal sealed class SnmpUdpV2CManager : SnmpUdpManagerBase
    {
        /// <summary>
        /// Used to send UDP data. 
        /// </summary>
        private IUdpClient udpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpUdpV2CManager"/> class.
        /// </summary>
        /// <param name="community">The community name.</param>
        /// <param name="udpClient">The UdpClient to use for communciations.</param>
        public SnmpUdpV2CManager(string community, IUdpClient udpClient)
        {
            // The community is not validated; null or empty goes straight into the encoded
            // message.
            this.CommunityName = community;
            this.udpClient = udpClient;
        }

        /// <summary>
        /// Gets the name of the community.
        /// </summary>
        /// <value> The name of the community.</value>
        private string CommunityName { get; }

        /// <summary>
        /// Gets a SnmpVariableCollection for the given device and PDU asynchronously.
        /// </summary>
        /// <param name="device">The device to do the get against.</param>
        /// <param name="pdu">The pdu for the request.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>An awaitable task.</returns>
        protected override async Task<SnmpVariableCollection> GetSnmpVariableCollectionAsync(DeviceAddress device, CommonPduBase pdu, int timeout)
        {
            SnmpVariableCollection returnValue = null;

            // The code matches the v1 manager except for the message type, which sets the version
            // field in the encoded packet.
            SnmpVersion2C message = new SnmpVersion2C { Community = CommunityName, PDU = pdu };

            byte[] buffer = await ExecuteSnmpRequestAsync(device.HostAddress, message.Encode(), udpClient, timeout);

            // A null buffer yields null instead of an exception, the same as in the v1 manager.
            if (null != buffer)
            {
                message.Decode(buffer);
                // A response PDU with an error status throws SnmpManagementException, which
                // includes the index of the failing variable.
                ValidatePdu((CommonPduBase)message.PDU, message);

                returnValue = message.PDU.Variables;
            }
            return returnValue;
        }

        /// <summary>
        /// Dispose of the UdpManager.
        /// </summary>
        public override void Dispose()
        {
            // Setting the field to null makes repeated Dispose calls harmless. Any request made
            // after Dispose fails on the null client.
            if (null != udpClient)
            {
                udpClient.Close();
                udpClient = null;
            }
        }
    }
}
