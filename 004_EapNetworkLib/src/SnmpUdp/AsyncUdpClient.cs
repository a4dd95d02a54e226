using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace EapNetworkLib.SnmpUdp
{
    /// <summary>
    /// Provides an implementation of IAsyncUdpClient that wraps a UdpClient.
    /// </summary>
    internal class AsyncUdpClient : IAsyncUdpClient
    {
        private readonly UdpClient udpClient;

        /// <summary>
        /// Every send goes to the standard SNMP agent port; the caller supplies only the host.
        /// </summary>
        private const int SnmpPort = 161;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncUdpClient"/> class.
        /// </summary>
        public AsyncUdpClient()
        {
            // The client is unbound and unconnected, so the destination is given on each send and
            // the local port is chosen on first send.
            udpClient = new UdpClient();
        }

        /// <summary>
        /// Sends a datagram to a destination asynchronously.
        /// </summary>
        /// <param name="datagram">The datagram to send.</param>
        /// <param name="bytes">The number of bytes to send.</param>
        /// <param name="hostname">The hostname of the destination.</param>
        /// <returns>A task that represents the asynchronous send operation. The value of the TResult parameter contains the number of bytes successfully sent.</returns>
        public async Task<int> SendAsync(byte[] datagram, int bytes, string hostname)
        {
            // ConfigureAwait(false) avoids resuming on a captured context, which keeps synchronous
            // callers from deadlocking.
            return await udpClient.SendAsync(datagram, bytes, hostname, SnmpPort).ConfigureAwait(false);
        }

        /// <summary>
        /// Receives a datagram from a remote host asynchronously.
        /// </summary>
        /// <returns>A task that represents the asynchronous receive operation. The value of the TResult parameter contains the received data.</returns>
        public async Task<UdpReceiveResult> ReceiveAsync()
        {
            // There is no timeout here; this task completes only when a datagram arrives or the
            // client is closed.
            return await udpClient.ReceiveAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Closes the underlying UDP client.
        /// </summary>
        public void Close()
        {
            udpClient.Close();
        }
    }
}
