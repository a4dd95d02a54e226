namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a wrapper for the TCPListener class.
    /// </summary>
    public interface ITcpListener
    {
        /// <summary>
        /// Starts the TCPListener.
        /// </summary>
        void Start();

        /// <summary>
        /// Accepts a TCP client for the TCPListener.
        /// </summary>
        /// <returns>A tcp client.</returns>
        Task<TcpClient> AcceptTcpClientAsync();

        /// <summary>
        /// Stops the TCPListener.
        /// </summary>
        void StopListener();
    }
}
