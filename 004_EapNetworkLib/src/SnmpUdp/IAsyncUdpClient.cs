/*
 * Abstracts a UDP client with async send to a host name, async receive and close.
 */
using System.Net.Sockets;
using System.Threading.Tasks;

namespace EapNetworkLib.SnmpUdp
{
    internal interface IAsyncUdpClient
    {
        Task<int> SendAsync(byte[] datagram, int bytes, string hostname);
        Task<UdpReceiveResult> ReceiveAsync();
        void Close();
    }
}
