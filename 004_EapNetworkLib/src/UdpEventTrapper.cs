/*
 * Receives events as single UDP datagrams on an IPv4 socket. Each GetEventInfo call waits for one
 * datagram and decodes it as ASCII into the payload. It records the sender as the source and sends
 * a short fixed reply back to that sender.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EapNetworkLib
{
    public class UdpEventTrapper : EventTrapper
    {
        Socket server;
        private static readonly UdpEventTrapper singletonInstance = new UdpEventTrapper();

        public static UdpEventTrapper Instance
        {
            get { return singletonInstance; }
        }
        private UdpEventTrapper()
        {
        }

        public override EventInfo GetEventInfo()
        {
            if (server == null)
                return null;

            var retVal = new EventInfo();

            // 65535 bytes holds any single datagram, so one ReceiveFrom call reads a whole
            // message.
            var bytes = new byte[65535];
            EndPoint remote = server.LocalEndPoint;

            // blocks until we receive a message, or an exception is thrown
            int receivedLength = server.ReceiveFrom(bytes, ref remote);

            // Encoding.ASCII decodes every byte above 0x7F as '?', so only ASCII text comes
            // through unchanged.
            retVal.List[EventTrapper.ContentKey] = Encoding.ASCII.GetString(bytes, 0, receivedLength);
            retVal.Source = ((IPEndPoint)remote).Address;

            Log.DebugFormat("UdpEventSink: Received: {0}", retVal.List[EventTrapper.ContentKey]);
            Log.Debug(retVal.ToString());

            var response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK");
            int sendLength = server.SendTo(response, remote);
            Log.DebugFormat("UdpEventSink: Successfully sent {0} bytes to client {1}", sendLength, retVal.Source);

            Log.Debug("UdpEventSink: Signal receipt of event message");
            return retVal;
        }

        /// <summary>
        /// Closes any earlier socket before binding a new one to all IPv4 addresses on the port,
        /// then registers with the base class.
        /// </summary>
        public void Register(IPAddress host, EventNotify notify, int port)
        {
            this.Port = port;
            if (server != null)
            {
                server.Close();
                server = null;
            }

            server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            server.Bind(new IPEndPoint(IPAddress.Any, port));

            Register(host, notify);
        }

        /// <summary>
        /// Hides the base method, so the socket is closed only when this is called through an
        /// UdpEventTrapper reference.
        /// </summary>
        new public void Unregister()
        {
            base.Unregister();
            if (server != null)
            {
                server.Close();
            }
        }


    }
}
