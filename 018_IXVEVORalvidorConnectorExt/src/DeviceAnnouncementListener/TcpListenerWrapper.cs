namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    ///  Wraper for the TCPListener class, virtualized to avoid dependencies.
    /// </summary>
    public class TcpListenerWrapper : ITcpListener
    {
        /// <summary>
        /// The port for listening for device anouncements.
        /// </summary>
        private const int DEVICE_ANNOUNCEMENT_LISTENER_PORT = 3329;

        /// <summary>
        /// The actual TCPListener object.
        /// </summary>
        private readonly TcpListener listener;

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpListenerWrapper" /> class.
        /// </summary>
        public TcpListenerWrapper()
        {
            // With IPv6Any and IPv6Only cleared, one socket accepts both IPv4 and IPv6 clients on
            // port 3329.
            this.listener = new TcpListener(IPAddress.IPv6Any, DEVICE_ANNOUNCEMENT_LISTENER_PORT);
            // This option must be set before Start binds the socket. Setting it here in the
            // constructor guarantees that.
            this.listener.Server.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
            this.listener.Server.DualMode = true;
        }

        /// <summary>
        /// Accepts a TCP client for the TCP Listener object.
        /// </summary>
        /// <returns>A TCP client.</returns>
        public async Task<TcpClient> AcceptTcpClientAsync()
        {
            TcpClient client = await this.listener.AcceptTcpClientAsync();
            return client;
        }

        /// <summary>
        /// Starts the TCPListener.
        /// </summary>
        public void Start()
        {
            this.listener.Start();
        }

        /// <summary>
        /// Stops the TCPListener.
        /// </summary>
        public void StopListener()
        {
            // Stopping the listener closes its socket. Any AcceptTcpClientAsync still waiting then
            // ends with an exception rather than returning a client.
            this.listener.Stop();
        }
    }
}
