using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Used for dependency injection - IUdpClient interface points to this or to a mock object
    /// </summary>
    internal class UdpClientWrapper : IUdpClient
    {
        /// <summary>
        /// Every send goes to this port; the host name alone chooses the target.
        /// </summary>
        private readonly UdpClient udpClient;

        /// <summary>
        /// The address family must match the hosts that will be addressed, or sends fail.
        /// </summary>
        public UdpClientWrapper(AddressFamily addressFamily)
        {
            this.udpClient = new UdpClient(addressFamily);
        }

        public async Task<int> SendAsync(byte[] datagram, int bytes, string hostname)
        {
            // Snmp uses port 161 unless the SnmpPort setting names another.
            return await this.udpClient.SendAsync(datagram, bytes, hostname, Settings.Default.SnmpPort);
        }

        public async Task<UdpReceiveResult> ReceiveAsync()
        {
            return await this.udpClient.ReceiveAsync();
        }

        public void Close()
        {
            this.udpClient.Close();
        }
    }
}
