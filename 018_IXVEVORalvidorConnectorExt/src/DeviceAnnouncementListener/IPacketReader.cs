namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Interface to a reader that can read packets.
    /// </summary>
    public interface IPacketReader
    {
        /// <summary>
        /// Reads a packet from the tcp stream.
        /// </summary>
        /// <param name="client">Tcp client.</param>
        /// <param name="sslStream">Ssl stream.</param>
        /// <returns>Device packet.</returns>
        DevicePacket ReadPacket(TcpClient client, out System.Net.Security.SslStream sslStream);

        /// <summary>
        /// Writes the response.
        /// </summary>
        /// <param name="sslStream">Ssl stream.</param>
        /// <param name="success">True if successful.</param>
        void WriteResponse(System.Net.Security.SslStream sslStream, bool success);

        /// <summary>
        /// Get the client ip.
        /// </summary>
        /// <param name="client">Client.</param>
        /// <returns>Client ip address.</returns>
        IPAddress GetClientIP(TcpClient client);
    }
}
