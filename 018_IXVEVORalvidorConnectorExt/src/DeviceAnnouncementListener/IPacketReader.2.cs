/*
 * Reads a device packet from a TCP client, exposing its SslStream so WriteResponse can later reply
 * with success or failure.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    public interface IPacketReader
    {
        DevicePacket ReadPacket(TcpClient client, out SslStream sslStream);
        IPAddress GetClientIP(TcpClient client);
        void WriteResponse(SslStream sslStream, bool success);
    }
}
