using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    public class SlpMulticastListener : IListener, IDisposable
    {
        /// <summary>
        /// Calls Dispose(false), which changes nothing, because only the disposing path closes the
        /// socket.
        /// </summary>
        ~SlpMulticastListener()
        {
            Dispose(false);
        }

        #region Constructors
        public SlpMulticastListener(IEventRouter eventRouter)
            : this(1024000, eventRouter)
        { }

        /// <summary>
        /// Only stores its arguments; no socket is created until Start runs with the state already
        /// set to Running.
        /// </summary>
        public SlpMulticastListener(int receiveBuffer, IEventRouter eventRouter)
        {
            tracer = InstrumentationFactory.CreateTracer(typeof(SlpMulticastListener));
            this.receiveBuffer = receiveBuffer;
            this.eventRouter = eventRouter;
        }
        #endregion
       
        #region Member Data
        public static string NAME = typeof(SlpMulticastListener).Name;
        /// <summary>
        /// Static, so CloseSocket calls are serialized across every listener instance, not just
        /// within this one.
        /// </summary>
        private static object lockObj = new object();
        private ITracer tracer;
        private int receiveBuffer = 1024000;
        /// <summary>
        /// Starts as Stopped, so a Start call without first setting State to Running closes nothing
        /// and returns at once.
        /// </summary>
        private ListenerState state = ListenerState.Stopped;
        private Socket socket;
        private Type mutSlp;
        private IEventRouter eventRouter;
        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                state = ListenerState.Stopped;
                if (socket != null)
                {
                    CloseSocket();
                }
            }
        }
        #endregion // IDisposable Implementation
        #region IListener Implementation

        /// <summary>
        /// Name of Listener
        /// </summary>
        public string Name { get { return NAME; } }

        /// <summary>
        /// Gets and sets Listener State
        /// </summary>
        public ListenerState State
        {
            get { return state; }
            // Any value other than Running closes the socket immediately. That is the way another
            // thread ends a Start loop that is blocked in ReceiveFrom.
            set
            {
                state = value;
                if (state != ListenerState.Running)
                {
                    CloseSocket();
                }
            }
        }
        #endregion
        #region IListener Methods
        /// <summary>
        /// Starts listening on the SLP Multicast Address
        /// </summary>
        public void Start()
        {
            tracer.Debug("Start() - Starting SLP Listener");

            // Start does not switch the state to Running itself; it expects the caller to have
            // done so through State.
            if (state != ListenerState.Running)
            {
                CloseSocket();
                return;
            }

            try
            {
                if (socket == null)
                {
                    // An existing socket is reused, so calling Start again after a loop that kept
                    // the socket does not bind a second time.
                    socket = GetSocket();
                }
            }
            catch (DiscoveryException discoveryException)
            {
                // After five failed binds, the failure is reported as a listener error event and
                // Start returns without receiving. State stays at Error until set again.
                state = ListenerState.Error;
                tracer.Error("Start() - Error occurred in GetSocket", discoveryException);
                EventDiscoveryListenerError eventDiscoveryListenerError = new EventDiscoveryListenerError(DiscoveryMethodSlpMulticastComponent.COMPONENT_NAME, discoveryException);
                eventRouter.PublishEvent(eventDiscoveryListenerError);
                return;
            }

            // GetSocket also returns when the state leaves Running partway through its bind
            // retries, so the state is checked again before receiving.
            if (state != ListenerState.Running)
            {
                CloseSocket();
                return;
            }

            // ReceiveFrom needs an initial endpoint of the socket's family. It overwrites it with
            // each sender's address and port.
            EndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
            // Datagrams larger than 1400 bytes raise MessageSize, which the catch below treats as
            // a recoverable error.
            Byte[] data = new Byte[1400];

            while (true)
            {
                try
                {
                    #region Sanity check Socket
                    if (state != ListenerState.Running || socket == null)
                    {
                        tracer.Debug("Start() - Listener Stopped");
                        CloseSocket();
                        break;
                    }
                    if (!socket.IsBound)
                    {
                        CloseSocket();
                        break;
                    }
                    #endregion

                    // Blocks until a datagram arrives or the socket is closed. received is the
                    // byte count actually filled into data.
                    int received = socket.ReceiveFrom(data, ref remoteEP);
                    
                    // The wake-up datagram sent by CloseSocket arrives after State has been
                    // changed, so this check stops it from being published as a discovered node.
                    if (state != ListenerState.Running)
                    {
                        tracer.Debug("Start() - Listener stopped or error");
                        CloseSocket();
                        break;
                    }

                    if (remoteEP == null)
                    {
                        continue;
                    }
                    #region Get SLP data
                    string slpData = null;
                    if (data != null)
                    {
                        // Only the received bytes are decoded as ASCII; null bytes become spaces
                        // so the published SLP text stays one readable string.
                        slpData = Encoding.ASCII.GetString(data, 0, received);
                        if (slpData != null)
                        {
                            // SLP has a lot data space is used as delimiter so 
                            // replace data null terminators with space
                            slpData = slpData.Replace('\0', ' ');
                        }
                    }

                    // The socket is IPv4, so the sender address always parses as IPv4 below.
                    string address = ((IPEndPoint)remoteEP).Address.ToString();

                    if (slpData != null)
                    {
                        tracer.Debug("Start() - SLP Multicast Listener Discovery: discovered " + address + " " + slpData);
                    }
                    #endregion
                    #region Publish discovery event

                    // Each datagram produces a new node tagged with this listener's name and a
                    // fixed discovery GUID. No de-duplication is done here, so repeated
                    // announcements from one device are each published.
                    NetworkNode networkNode = new NetworkNode()
                    {
                        TimeDiscoveredFirst = DateTime.Now,
                        AddressIpv4 = IPAddress.Parse(address),
                        DiscoveryMethods = { Name },
                        LastDiscoveryMethod = Name,
                        GuidDiscovery = new Guid("d34b01bf-7b2d-4bbd-8542-ef113664395a"),
                        ManagedUnitType = GetMutSlp()
                    };

                    // Publishing happens on the receive thread, so a slow subscriber delays the
                    // next ReceiveFrom.
                    EventDiscoveryNodeDiscovered e = new EventDiscoveryNodeDiscovered(networkNode, null, slpData);
                    eventRouter.PublishEvent(e);
                    #endregion
                }
                catch (SocketException sockExc)
                {
                    tracer.Debug("Start() - socket exception caught,SocketErrorCode : " + sockExc.SocketErrorCode.ToString(), sockExc);
                    // Error code 10060, an oversized datagram and a connection reset keep the loop
                    // receiving while the state is Running. Any
                    // other socket error ends Start after a wait of up to 10 minutes in 500 ms
                    // steps. Setting State to Stopped cuts that wait short; Error does not.
                    if (sockExc.ErrorCode == 10060 || sockExc.SocketErrorCode == SocketError.MessageSize || sockExc.SocketErrorCode == SocketError.ConnectionReset)
                    {
                        if (state != ListenerState.Running)
                        {
                            tracer.Debug("Start() - Listener stopped or error", sockExc);
                            break;
                        }
                    }
                    else
                    {
                        DateTime now = DateTime.Now;
                        tracer.Debug("Start() - SlpMulticastListener: Sleep 10 minutes if Listener is NOT stopped.");
                        while (state != ListenerState.Stopped)
                        {
                            System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 0, 500));
                            if (DateTime.Now - now > TimeSpan.FromMinutes(10))
                            {
                                break;
                            }
                        }

                        tracer.Debug("Start() - Listener Stopped or TimeSpan of 10mins exceeded", sockExc);
                        break;
                    }
                }
            }
        }
        #endregion

        #region Private Helper Methods
        private Socket GetSocket()
        {
            // The socket is created once, outside the loop, so each retry rebinds the same socket
            // object.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint localEP = new IPEndPoint(IPAddress.Any, 427);
            int counter = 0;
            while (true)
            {
                try
                {
                    // Check state
                    if (state != ListenerState.Running)
                    {
                        tracer.Debug("GetSocket() - Listener stopped or error");
                        break;
                    }
                    counter++;
                    socket.Bind(localEP);
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse("224.0.1.60")));
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBuffer);
                    break;
                }
                catch (SocketException sockExc)
                {
                    tracer.Warning("GetSocket() - An error occurred binding the socket,SocketErrorCode : " + sockExc.SocketErrorCode.ToString(), sockExc);
                    // Attempts 1 to 4 are followed by a 1 second sleep. The fifth failure throws,
                    // giving at most five binds over about four seconds.
                    if (counter >= 5)
                    {
                        throw new DiscoveryException("GetSocket() - An error occurred binding the socket", sockExc);
                    }
                    else
                    {
                        // Check state
                        if (state != ListenerState.Running)
                        {
                            tracer.Debug("GetSocket() - Listener stopped or error");
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            // Can return a socket that never bound when the state stopped being Running during
            // retries; Start catches that with its state and IsBound checks.
            return socket;
        }

        private Socket GetSocketForClose()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Port 0 lets the system choose a free local port, so this sending socket never
            // competes with the listener for port 427.
            IPEndPoint localEP = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                socket.Bind(localEP);
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse("224.0.1.60")));
                // The 750 ms send timeout keeps the wake-up send in CloseSocket from blocking the
                // shutdown for long. Setup failures are only logged and the socket is still
                // returned.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 750);
            }
            catch (SocketException socketException)
            {
                tracer.Error("GetSocketForClose() - SocketException caught,SocketErrorCode : " + socketException.SocketErrorCode.ToString(), socketException);
            }

            return socket;
        }


        /// <summary>
        /// Send packet an empty packet to ourselves, so we can close the listening thread
        /// </summary>
        internal void SendSocketForClose()
        {
            Socket socket = GetSocketForClose();
            if (socket == null)
            {
                return;
            }
            // Sent to the local IPv4 address on port 427, where this listener's own socket is
            // bound, so a ReceiveFrom waiting on it returns.
            EndPoint endPoint = new IPEndPoint(IPV4AddressResolver.GetLocalIPv4Address(), 427);
            Byte[] sendBytes = null;
            {
                // Just send a simple character
                string temp = "#";
                sendBytes = new ASCIIEncoding().GetBytes(temp);
            }

            try
            {
                socket.SendTo(sendBytes, endPoint);
            }
            catch (SocketException eSocketException)
            {
                tracer.Error("SendSocketForClose() - SocketException caught,SocketErrorCode : " + eSocketException.SocketErrorCode.ToString(), eSocketException);
            }
            finally
            {
                if (socket != null)
                {
                    socket.Close();
                    socket = null;
                }
            }
        }

        /// <summary>
        /// The wake-up datagram is sent before the socket is closed. Clearing the field inside the
        /// lock makes repeated calls from State, Start and Dispose close it only once.
        /// </summary>
        private void CloseSocket()
        {
            lock (lockObj)
            {
                if (socket != null)
                {
                    SendSocketForClose();
                    socket.Close();
                    socket = null;
                }
            }
        }

        /// <summary>
        /// Gets the MUT assigned to SLP discovered nodes
        /// </summary>
        /// <returns></returns>
        private Type GetMutSlp()
        {
            // The managed unit type is resolved once and cached for all nodes this listener
            // publishes.
            if (mutSlp == null)
            {
                mutSlp = typeof(MuiID);
            }

            return mutSlp;
        }
        #endregion
    }
}
