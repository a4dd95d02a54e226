/*
 * Receives events as raw text over plain TCP. Each GetEventInfo call accepts one connection and
 * takes the peer address as the source. It reads a single block of characters as the payload,
 * writes a fixed reply line and closes the stream. Register and Unregister manage the listener in
 * the same way as SslEventTrapper.
 */
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace EapNetworkLib
{
    public class TcpEventTrapper : EventTrapper
    {
        TcpListener listener;
        private static readonly TcpEventTrapper singletonInstance = new TcpEventTrapper();

        public static TcpEventTrapper Instance
        {
            get { return singletonInstance; }
        }
        private TcpEventTrapper()
        {
        }

        public override EventInfo GetEventInfo()
        {
            // The listener is null until Register creates it; returning null here ends the work
            // loop.
            if (listener == null)
                return null;

            var retVal = new EventInfo();
            var client = listener.AcceptTcpClient();
            var stream = client.GetStream();

            var endpoint = client.Client.RemoteEndPoint as IPEndPoint;
            if (endpoint != null)
            {
                retVal.Source = endpoint.Address;
            }
            using (var reader = new StreamReader(stream))
            {
                // The buffer size comes from the socket's receive buffer size, and only the
                // characters actually read are kept as the message.
                var buffer = new char[client.ReceiveBufferSize];
                var count = reader.Read(buffer, 0, buffer.Length);
                retVal.List.Add(ContentKey, new string(buffer, 0, count));

                // Disposing the writer flushes the reply and closes the shared network stream
                // before the reader is disposed.
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine("TcpEventSink: HTTP/1.1 200 OK");
                }
            }
            Log.DebugFormat("TcpEventSink: Received: {0}", retVal.List[ContentKey]);
            Log.Debug(retVal.ToString());
            Log.Debug("TcpEventSink: Signal receipt of event message");
            return retVal;
        }

        /// <summary>
        /// Any previous listener is stopped before a new one is bound to all addresses on the given
        /// port.
        /// </summary>
        public void Register(IPAddress host, EventNotify notify, int port)
        {
            this.Port = port;
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Register(host, notify);
        }

        /// <summary>
        /// Hides the base method, so the listener stops only when this is called through a
        /// TcpEventTrapper reference.
        /// </summary>
        new public void Unregister()
        {
            base.Unregister();

            if (listener != null)
                listener.Stop();
        }


    }
}
