/*
 * Wraps the UDP operations SNMP needs: send a datagram to a host name, receive, close.
 */
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    internal interface IUdpClient
    {
        Task<int> SendAsync(byte[] datagram, int bytes, string hostname);
        Task<UdpReceiveResult> ReceiveAsync();
        void Close();
    }
}
