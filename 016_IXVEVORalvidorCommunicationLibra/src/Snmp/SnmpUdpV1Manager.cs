using System.Threading.Tasks;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines an SNMP V1 Udp Manager.
    /// </summary>
    internal sealed class SnmpUdpV1Manager : SnmpUdpManagerBase
    {
        /// <summary>
        /// Used to send UDP data. 
        /// </summary>
        private IUdpClient udpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpUdpV1Manager"/> class.
        /// </summary>
        /// <param name="community">The community name.</param>
        /// <param name="udpClient">The UdpClient to use for communciations.</param>
        public SnmpUdpV1Manager(string community, IUdpClient udpClient)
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
        /// <returns>Awaitable task.</returns>
        protected override async Task<SnmpVariableCollection> GetSnmpVariableCollectionAsync(DeviceAddress device, CommonPduBase pdu, int timeout)
        {
            SnmpVariableCollection returnValue = null;

            // The caller's PDU is attached, and the later Decode writes the response into this
            // same message object.
            SnmpVersion1 message = new SnmpVersion1 { Community = CommunityName, PDU = pdu };

            // HostAddress is passed as the send target with no port here; choosing the port is
            // left to IUdpClient.
            byte[] buffer = await ExecuteSnmpRequestAsync(device.HostAddress, message.Encode(), udpClient, timeout);

            // A null buffer yields null instead of an exception; a faulted send or receive throws.
            if (null != buffer)
            {
                message.Decode(buffer);
                // The response must decode as a CommonPduBase; any other PDU type throws
                // InvalidCastException.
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
