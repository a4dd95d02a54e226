using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// BaseWSDiscoverListener is responsible for listening on the appropriate multicast port
    /// for WSDiscovery probes
    /// </summary>
    public class BaseWsDiscoveryListener : IDisposable
    {
        #region Class MessageData

        /// <summary>
        /// This class abstracts the data regarding a message received in the base listener
        /// </summary>
        public class MessageData
        {
            #region Private Variables

            /// <summary>
            /// The message
            /// </summary>
            private byte[] msg;

            /// <summary>
            /// The address where the message come from
            /// </summary>
            private IPEndPoint address;

            /// <summary>
            /// The listening port
            /// </summary>
            private int port;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the MessageData class.
            /// </summary>
            /// <param name="message">The bytes received in the message</param>
            /// <param name="address">The address where the message was sent from</param>
            /// <param name="listenPort">The port upon which the message was received</param>
            public MessageData(byte[] message, IPEndPoint address, int listenPort)
            {
                this.msg = message;
                this.address = address;
                this.port = listenPort;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets the Port on which the message was received
            /// </summary>
            public int Port
            {
                get { return this.port; }
                set { this.port = value; }
            }

            /// <summary>
            /// Gets or sets the bytes of the message
            /// </summary>
            public byte[] Message
            {
                get { return this.msg; }
                set { this.msg = value; }
            }

            /// <summary>
            /// Gets or sets the address from which the message originated
            /// </summary>
            public IPEndPoint Address
            {
                get { return this.address; }
                set { this.address = value; }
            }

            #endregion
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Method declaration exposing the capability to process an incoming message
        /// </summary>
        /// <param name="message">Contains the incoming message</param>
        /// <param name="address">Contains the address from which the incoming message came</param>
        public delegate void ProcessMessage(byte[] message, IPEndPoint address);

        #endregion

        #region Public Variables

        /// <summary>
        /// Tracer for BaseWsDiscoveryListener
        /// </summary>
        public ITracer Tracer;

        #endregion

        #region Private Variables

        /// <summary>
        /// BaseWsDiscoveryListener instance
        /// </summary>
        private static volatile BaseWsDiscoveryListener instance;

        /// <summary>
        /// Object to lock on to ensure only one thread at a time accesses the singleton
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// A dictionary of subscriptions (port, subscription information list)
        /// </summary>
        private Dictionary<int, Dictionary<string, ProcessMessage>> subscriptions;

        /// <summary>
        /// WorkerThreadPool used to process incoming messages
        /// </summary>
        private WorkerThreadPool workerThreadPool;

        /// <summary>
        /// A list of threads that are listening for incoming calls
        /// </summary>
        private List<Thread> listenThreads;

        /// <summary>
        /// The number of threads in the worker thread pool
        /// </summary>
        private const int numThreads = 10;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BaseWsDiscoveryListener class.
        /// </summary>
        private BaseWsDiscoveryListener()
        {
            this.subscriptions = new Dictionary<int, Dictionary<string, ProcessMessage>>();
            this.workerThreadPool = new WorkerThreadPool(numThreads, "WsDiscoveryListenerThreadPool");
            this.listenThreads = new List<Thread>();

            Tracer = InstrumentationFactory.CreateTracer(typeof(BaseWsDiscoveryListener));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the single instance of the BaseWsDiscoveryListener, creating it on first use
        /// </summary>
        /// <returns>BaseWsDiscoveryListener</returns>
        public static BaseWsDiscoveryListener Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            // Created inside the lock and re-checked there, so two threads calling
                            // Instance at once still build only one listener; the field is
                            // volatile so the outer check without the lock sees a fully built
                            // instance.
                            instance = new BaseWsDiscoveryListener();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Indicates that client is no longer interested in message notifications
        /// </summary>
        public void Stop()
        {
            // The same static lock guards Subscribe, Unsubscribe and the listener loops'
            // subscriber checks, so Stop cannot interleave with a new subscription.
            lock (syncRoot)
            {
                // go through subscriptions, and unsubscribe all 
                foreach (int port in subscriptions.Keys)
                {
                    // The keys are copied into a new list because Unsubscribe removes entries from
                    // this dictionary, and removing from a dictionary while enumerating its own
                    // Keys throws.
                    foreach (string registrator in new List<string>(subscriptions[port].Keys))
                    {
                        // Unsubscribe takes syncRoot again; this is allowed because Monitor locks
                        // are re-entrant for the thread that already holds them.
                        this.Unsubscribe(registrator, port);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes a client for subscription notifications.
        /// </summary>
        /// <param name="registrator">The registering entity.</param>
        /// <param name="port">the port to unsubscribe from</param>
        public void Unsubscribe(string registrator, int port)
        {
            lock (syncRoot)
            {
                // An unknown port or registrator is ignored, so calling Unsubscribe twice or for a
                // port never subscribed does nothing and sends no wake-up datagram.
                if (subscriptions.ContainsKey(port) && subscriptions[port].ContainsKey(registrator))
                {
                    // unsubscribe
                    subscriptions[port].Remove(registrator);

                    // send a closing message on the ipv4 port
                    if (subscriptions[port].Keys.Count == 0)
                    {
                        // The listener thread blocks in Receive and only re-checks the subscriber
                        // count after a datagram arrives, so this self-addressed datagram wakes it
                        // to see the count is zero and exit. It is only sent once the last
                        // subscriber for the port is gone.
                        this.SendMulticastMessageForIpv4Close(port);
                    }
                    
                    // this will always get closed
                    this.SendMulticastMessageForIpv6Close(port);
                }
            } // lock
        }

        /// <summary>
        /// Registers a client for subscription notification.
        /// </summary>
        /// <param name="registrator">The registering entity.</param>
        /// <param name="port">the port to register to</param>
        /// <param name="callback">A handler for passed messages.</param>
        public void Subscribe(string registrator, int port, ProcessMessage callback)
        {
            lock (syncRoot)
            {
                // check to see if we haven't subscribed to the port yet                    
                if (!subscriptions.ContainsKey(port) || subscriptions[port].Keys.Count == 0)
                {
                    // A port whose dictionary is already present but empty keeps that dictionary,
                    // and new listen threads are started for it, because the old threads exit once
                    // they see the count at zero.
                    if (!subscriptions.ContainsKey(port))
                    {
                        Dictionary<string, ProcessMessage> reg = new Dictionary<string, ProcessMessage>();
                        this.subscriptions.Add(port, reg);
                    }

                    // launch an ipv4 listening thread
                    Thread readThreadIpv4 = new Thread(new ParameterizedThreadStart(this.ListenIpv4))
                    {
                        Name = "WSDiscoveryListenThread." + port.ToString(),
                        IsBackground = true
                    };
                    // The port is passed as a boxed int; ListenIpv4 and ListenIpv6 cast it back
                    // with (int)obj, so it must stay an int.
                    readThreadIpv4.Start(port);
                    // Threads are kept in this list but never removed from it, so every
                    // resubscription after an empty port adds two more entries.
                    this.listenThreads.Add(readThreadIpv4);

                    // launch an ipv6 listening thread
                    Thread readThread = new Thread(new ParameterizedThreadStart(this.ListenIpv6))
                    {
                        Name = "WSDiscoveryListenThread." + port.ToString(),
                        IsBackground = true
                    };
                    readThread.Start(port);
                    this.listenThreads.Add(readThread);
                }

                // A registrator that subscribes again on the same port replaces its callback
                // rather than gaining a second one, so each registrator gets at most one
                // notification per message.
                if (!subscriptions[port].ContainsKey(registrator))
                {
                    // add
                    this.subscriptions[port].Add(registrator, callback);
                }
                else
                {
                    // update
                    subscriptions[port][registrator] = callback;
                }
            } // lock
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method loop to listen for incoming ipv6 messages
        /// </summary>
        /// <param name="obj">parameter when the thread is launched (the port)</param>
        private void ListenIpv6(object obj)
        {
            int listenPort = (int)obj;
            try
            {
                // Binds to listenPort on the IPv6 wildcard address; if the port cannot be opened,
                // the outer catch logs the error and the thread ends, while the subscription stays
                // in the dictionary.
                using (UdpClient listener = new UdpClient(AddressFamily.InterNetworkV6))
                {
                    // IPv6 = SocketOptionName.ReuseAddress (IPv4 used SocketOptionName.ReuseAddress)
                    listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    listener.Client.Bind(new IPEndPoint(IPAddress.IPv6Any, listenPort));

                    // The thread receives multicast probes only after joining the group; the port
                    // alone would give it unicast traffic only.
                    listener.JoinMulticastGroup(WSHelper.MulticastIpv6Address);

                    while (true)
                    {
                        // if there are no subscribers for this port, terminate
                        lock (syncRoot)
                        {
                            // The check is made under the lock so it agrees with Subscribe and
                            // Unsubscribe; it happens only between datagrams, which is why
                            // Unsubscribe sends a wake-up datagram.
                            if (this.subscriptions[listenPort].Count == 0)
                            {
                                break;
                            }
                        }

                        try
                        {
                            IPEndPoint remote = new IPEndPoint(IPAddress.IPv6Any, 0);
                            // This blocks with no timeout, so the loop can only move on when some
                            // datagram arrives on this port.
                            byte[] msg = listener.Receive(ref remote);
                            Tracer.Debug("Listen() - WSDiscovery.{0} received datagram: {1} from: {2}", listenPort, Encoding.ASCII.GetString(msg), remote.ToString());

                            // queue up a work item for a worker thread to process
                            MessageData data = new MessageData(msg, remote, listenPort);
                            // Handing the work to the pool keeps callbacks from delaying the next
                            // Receive. The wake-up datagram is queued as well, so callbacks still
                            // receive it whenever subscribers remain.
                            workerThreadPool.QueueUserWorkItem(new WaitCallback(this.HandleMessage), data);
                        }
                        catch (Exception)
                        {
                            // don't log these exceptions...we're frequently closing the port on our departure
                        }
                    }
                }

                Tracer.Debug("Listen() - Closing listener on port {0}", listenPort);
            }
            catch (Exception e)
            {
                Tracer.Error("Listen() - Error opening WsDiscovery Port " + listenPort.ToString(), e);
            }
        }

         /// <summary>
        /// Method loop to listen for incoming ipv4 messages
        /// </summary>
        /// <param name="obj">parameter when the thread is launched (the port)</param>
        private void ListenIpv4(object obj)
        {
            int listenPort = (int)obj;
            try
            {
                // Same as the IPv6 listener, but bound to the IPv4 wildcard address; each
                // subscribed port has one thread of each family.
                using (UdpClient listener = new UdpClient())
                {
                    // IPv6 = SocketOptionName.ReuseAddress (IPv4 used SocketOptionName.ReuseAddress)
                    listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    listener.Client.Bind(new IPEndPoint(IPAddress.Any, listenPort));

                    listener.JoinMulticastGroup(WSHelper.MulticastIpv4Address);

                    while (true)
                    {
                        // if there are no subscribers for this port, terminate
                        lock (syncRoot)
                        {
                            // The loop exits only here, when no subscribers remain; the wake-up
                            // from SendMulticastMessageForIpv4Close gets it this far.
                            if (this.subscriptions[listenPort].Count == 0)
                            {
                                break;
                            }
                        }

                        try
                        {
                            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                            // Any receive failure lands in the empty catch below and the loop goes
                            // on, so a socket that keeps failing makes this loop spin without
                            // pause.
                            byte[] msg = listener.Receive(ref remote);
                            Tracer.Debug("Listen() - WSDiscovery.{0} received datagram: {1} from: {2}", listenPort, Encoding.ASCII.GetString(msg), remote.ToString());

                            // queue up a work item for a worker thread to process
                            MessageData data = new MessageData(msg, remote, listenPort);
                            workerThreadPool.QueueUserWorkItem(new WaitCallback(this.HandleMessage), data);
                        }
                        catch (Exception)
                        {
                            // don't log these exceptions...we're frequently closing the port on our departure
                        }
                    }
                }

                Tracer.Debug("Listen() - Closing listener on port {0}", listenPort);
            }
            catch (Exception e)
            {
                Tracer.Error("Listen() - Error opening WsDiscovery Port " + listenPort.ToString(), e);
            }
        }

        /// <summary>
        /// Handles a message
        /// </summary>
        /// <param name="messageData">contains message data to be handled</param>
        private void HandleMessage(object messageData)
        {
            MessageData data = messageData as MessageData;

            // The pool passes an object; anything that is not a MessageData is dropped without
            // notice.
            if (data == null)
            {
                return;
            }

            // The subscriber callbacks are copied under syncRoot so Subscribe or Unsubscribe
            // on another thread cannot change them during the enumeration.
            List<ProcessMessage> callbacks;
            lock (syncRoot)
            {
                callbacks = new List<ProcessMessage>(subscriptions[data.Port].Values);
            }

            foreach (ProcessMessage notify in callbacks)
            {
                try
                {
                    // Each callback runs inside its own try, so one throwing subscriber does not
                    // stop the others from being notified.
                    notify(data.Message, data.Address);
                }
                catch (Exception e)
                {
                    Tracer.Error("HandleMessage() - caught exception in the callback", e);
                }
            }
        }

        /// <summary>
        /// Sends an ipv4 message to our own port (signals back to the ipv4 listener thread
        ///  that it should exit)
        /// </summary>
        /// <param name="port">port to send the message to</param>
        private void SendMulticastMessageForIpv4Close(int port)
        {
            // send closing message to listen thread
            IPEndPoint localWSHttp = new IPEndPoint(WSHelper.LocalIP4Address, port);

            // Use a simple constant
            byte[] msg = new ASCIIEncoding().GetBytes("#");

            UdpClient socket = null;
            try
            {
                socket = new UdpClient();
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Sent to the local unicast address on the listen port, not to the multicast
                // group, so only listeners on this machine are woken. The one byte "#" is just a
                // datagram to make Receive return.
                socket.Send(msg, msg.Length, localWSHttp);
            }
            catch (SocketException e)
            {
                Tracer.Debug("SendMulticastMessageForClose() - socket exception caught,SocketErrorCode : " + e.SocketErrorCode.ToString(), e);
            }
            finally
            {
                if (socket != null)
                {
                    // Closed in finally so the socket is released when Send throws; only
                    // SocketException is caught, and any other exception goes to the caller.
                    socket.Close();
                    socket = null;
                }
            }
        }

        /// <summary>
        /// Sends an ipv6 message to our own port (signals back to the ipv6 listener thread
        ///  that it should exit)
        /// </summary>
        /// <param name="port">port to send the message to</param>
        private void SendMulticastMessageForIpv6Close(int port)
        {
            // send closing message to listen thread
            IPEndPoint localWSHttp = new IPEndPoint(WSHelper.LocalIP6Address, port);

            // Use a simple constant
            byte[] msg = new ASCIIEncoding().GetBytes("#");

            UdpClient socket = null;
            try
            {
                socket = new UdpClient(AddressFamily.InterNetworkV6);
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Local IPv6 counterpart of the IPv4 wake-up; the content does not matter, only
                // that a datagram arrives.
                socket.Send(msg, msg.Length, localWSHttp);
            }
            catch (SocketException e)
            {
                Tracer.Debug("SendMulticastMessageForClose() - socket exception caught,SocketErrorCode : " + e.SocketErrorCode.ToString(), e);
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

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of all internally created resources.
        /// </summary>
        /// <param name="disposing">
        /// True if called from Dispose() (must be true for this class since we have
        /// no unmanaged resources that need finalization).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of managed resources
                if (this.workerThreadPool != null)
                {
                    // Only the worker pool is released; the listen threads and subscriptions are
                    // left as they are, and the singleton field still points at this instance.
                    this.workerThreadPool.Dispose();
                    this.workerThreadPool = null;
                }
            }
        }
        #endregion
    }
}
