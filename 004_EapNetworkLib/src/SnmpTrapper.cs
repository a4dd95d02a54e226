/*
 * Receives SNMP traps, informs and notifications on one shared listener and hands each message
 * from a registered device to that device's callback. SnmpTrapper is a singleton whose constructor
 * wires the listener's five events to handlers that all go through RouteIncomingMessage. That
 * method copies the sender address and variable bindings into an SnmpEventInfo, looks up the
 * sender in the registration table under a lock, invokes the callback outside the lock and then
 * signals the shared AutoResetEvent. Register adds the port binding when the first device arrives,
 * and Unregister clears it when the table empties, so bindings exist only while some device is
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;


namespace EapNetworkLib
{
    /// <summary>
    /// Carries one incoming message to a callback: the sender address and the variable bindings
    /// keyed by object identifier, in arrival order.
    /// </summary>
    public class SnmpEventInfo
    {
        private IPAddress source;
        private readonly OrderedDictionary list;

        public IPAddress Source
        {
            get { return source; }
            set { source = value; }
        }

        public OrderedDictionary List
        {
            get { return list; }
        }

        public SnmpEventInfo()
        {
            list = new OrderedDictionary();
        }

        public override string ToString()
        {
            var output = "Source: " + Source + Environment.NewLine;
            // Produces a Source line followed by one key: value line per binding, each ending in a
            // newline; a null Source leaves nothing after the label.
            foreach (System.Collections.DictionaryEntry entry in list)
            {
                output += entry.Key + ": " + entry.Value + Environment.NewLine;
            }

            return (output);
        }
    }

    public class SnmpTrapper
    {
        protected static readonly IEapLogger Log = EapLog.EapNetworkLibLog;
        private static readonly SnmpTrapper SingletonInstance = new SnmpTrapper();
        /// <summary>
        /// Static, but assigned in the instance constructor and replaceable through Trigger. It is
        /// set once after every routed message, whatever the outcome, so a waiting thread can tell
        /// that a message was handled.
        /// </summary>
        private static AutoResetEvent trigger;
        /// <summary>
        /// Read only when the first registration adds a port binding, so a change takes effect
        /// after the bindings are next cleared.
        /// </summary>
        private int localPort = 164;

        private NetToolWorks.Snmp.Management.TrapListener listener;
        /// <summary>
        /// Guarded by locking on the dictionary itself; the same lock covers changes to the
        /// listener's port bindings.
        /// </summary>
        private Dictionary<IPAddress, SnmpEventNotify> registrations;

        public static SnmpTrapper Instance
        {
            get
            {
                return SingletonInstance;
            }
        }

        /// <summary>
        /// Runs once for the static instance; every listener event, errors included, is routed
        /// through RouteIncomingMessage.
        /// </summary>
        private SnmpTrapper()
        {
            registrations = new Dictionary<IPAddress, SnmpEventNotify>();
            trigger = new AutoResetEvent(false);
            listener = new NetToolWorks.Snmp.Management.TrapListener();
            listener.Inform +=
                new NetToolWorks.Snmp.Management.InformHandler(Inform);
            listener.Notify +=
                new NetToolWorks.Snmp.Management.NotificationHandler(Notify);
            listener.NetworkError +=
                new NetToolWorks.Snmp.Management.TrapListenerNetworkErrorHandler(NetworkError);
            listener.Trap +=
                new NetToolWorks.Snmp.Management.TrapHandler(Trap);
            listener.BadMessage +=
                new NetToolWorks.Snmp.Management.BadMessageHandler(BadMessage);
        }

        public int Port
        {
            set { localPort = value; }
            get { return localPort; }
        }

        public AutoResetEvent Trigger
        {
            get
            {
                return trigger;
            }
            set
            {
                trigger = value;
            }
        }

        public void NetworkError(
            object sender,
            NetToolWorks.Snmp.Management.TrapListenerNetworkErrorArgs e)
        {
            RouteIncomingMessage(e);
        }

        public void Inform(
            object sender,
            NetToolWorks.Snmp.Management.InformEventArgs e)
        {
            RouteIncomingMessage(e);
        }

        public void Notify(
            object sender,
            NetToolWorks.Snmp.Management.NotificationEventArgs e)
        {
            RouteIncomingMessage(e);
        }

        public void Trap(
            object sender,
            NetToolWorks.Snmp.Management.TrapEventArgs e)
        {
            RouteIncomingMessage(e);
        }

        public void BadMessage(
            object sender,
            NetToolWorks.Snmp.Management.BadMessageEventArgs e)
        {
            RouteIncomingMessage(e);
        }

        public void RouteIncomingMessage(object ea)
        {
            try
            {
                Log.DebugFormat("RouteIncomingMessage called ({0})", ea);
                var info = new SnmpEventInfo();
                // Dispatch compares the exact runtime type, so a subclass of any of these argument
                // types falls through to the final else branch and is only logged.
                if (ea.GetType()
                    == typeof(NetToolWorks.Snmp.Management.InformEventArgs))
                {
                    var args =
                        ea as NetToolWorks.Snmp.Management.InformEventArgs;
                    if (args != null)
                    {
                        // IPAddress.Parse throws FormatException on an unparsable remote address;
                        // the outer catch logs it and no callback runs.
                        info.Source = IPAddress.Parse(args.RemoteAddress);
                        foreach (NetToolWorks.Snmp.SnmpVariable item in args.Inform.Variables)
                        {
                            // A repeated object identifier overwrites the earlier value but keeps
                            // its original position in the ordered dictionary.
                            info.List[item.ObjectIdentifier] = item.ToString();
                        }
                        Log.DebugFormat("src=SnmpTrapper method=RouteIncomingMessage message=received INFORM trap from {0}:{1}", args.RemoteAddress, args.RemotePort);
                    }
                    else
                    {
                        Log.Warn(string.Format("src=SnmpTrapper method=RouteIncomingMessage message=The incoming event is not an Inform event.  Type={0}", ea.GetType()));
                    }
                }
                else if (ea.GetType()
                    == typeof(NetToolWorks.Snmp.Management.NotificationEventArgs))
                {
                    var args =
                        ea as NetToolWorks.Snmp.Management.NotificationEventArgs;
                    if (args != null)
                    {
                        info.Source = IPAddress.Parse(args.RemoteAddress);
                        foreach (NetToolWorks.Snmp.SnmpVariable item in args.Notification.Variables)
                        {
                            info.List[item.ObjectIdentifier] = item.ToString();
                        }
                        Log.DebugFormat("src=SnmpTrapper method=RouteIncomingMessage message=received NOTIFY message from {0}:{1}", args.RemoteAddress, args.RemotePort);
                    }
                    else
                    {
                        Log.Warn(string.Format("src=SnmpTrapper method=RouteIncomingMessage message=The incoming event is not a Notify event.  Type={0}", ea.GetType()));
                    }
                }
                else if (ea.GetType()
                    == typeof(NetToolWorks.Snmp.Management.TrapListenerNetworkErrorArgs))
                {
                    // Network errors carry no source address, so info.Source stays null and no
                    // callback is invoked.
                    var args =
                        ea as NetToolWorks.Snmp.Management.TrapListenerNetworkErrorArgs;
                    if (args != null)
                    {
                        Log.Error("error=TrapListener encountered a network error, exception type- " + args.Exception.GetType().Name + ", exception- " + args.Exception.Message);
                    }
                    else
                    {
                        Log.Warn(string.Format("error=The incoming error is not a TrapListenerNetworkError, exception type={0}", ea.GetType()));
                    }
                }
                else if (ea.GetType()
                    == typeof(NetToolWorks.Snmp.Management.BadMessageEventArgs))
                {

                    var args = ea as NetToolWorks.Snmp.Management.BadMessageEventArgs;
                    if (args != null)
                    {
                        // Source is set for bad messages, so a registered device's callback
                        // receives an event with an empty variable list.
                        info.Source = IPAddress.Parse(args.RemoteAddress);
                        Log.Error("error=Snmp trap listener encountered a bad snmp message error, exception=" + args.Exception.GetType().Name + ", " + args.Exception.Message);
                    }
                    else
                    {
                        Log.Warn(string.Format("error=Snmp trap listener encountered an incoming error that is not a Notify event.  Type={0}", ea.GetType()));
                    }
                }
                else
                {
                    Log.Error(string.Format("error=Snmp trap listener encounterd an incoming error that is not a supported trap, or error while processing received trap: {0}", ea.GetType()));
                }

                if (info.Source != null)
                {
                    var source = info.Source;
                    // Clearing the scope id also changes info.Source, since both names refer to
                    // one object, so the callback sees the scope-free address. The lookup then
                    // finds a registration only if its key also has scope 0, because IPAddress
                    // equality compares the scope.
                    if (source.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        source.ScopeId = 0;
                    }

                    SnmpEventNotify callback;
                    bool found;
                    lock (registrations)
                    {
                        found = registrations.TryGetValue(source, out callback);
                    }

                    if (found)
                    {
                        // Invoked outside the lock, so Register and Unregister on other threads
                        // are not held up while the callback runs. An exception from the callback
                        // is logged by the catch below.
                        callback.Invoke(info);
                    }
                    else
                    {
                        Log.DebugFormat("Drop trap from {0}", info.Source);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Error(exp.Message);
            }

            // Runs after the catch, so the event is set even when parsing or the callback failed.
            trigger.Set();
        }

        public void Register(IPAddress device, NetLibDeviceCredentials credentials, SnmpEventNotify callback)
        {
            // Adds a handler on the shared listener that supplies the SNMPv3 user and context name
            // from these credentials whenever the listener raises NotificationUser.
            listener.NotificationUser += (sender, ea) =>
            {
                ea.User = new NetToolWorks.Snmp.SnmpUser(credentials.SnmpV3Username,
                    credentials.SnmpV3AuthenticationPassword,
                    credentials.SnmpV3PrivacyPassword,
                    credentials.SnmpV3AuthenticationProtocol.ToNtw(),
                    credentials.SnmpV3PrivacyProtocol.ToNtw());
                ea.Context.Name = credentials.SnmpV3ContextName;
            };
            Register(device, callback);
        }

        public void Register(IPAddress device, SnmpEventNotify callback)
        {
            lock (registrations)
            {
                // Only the first registration adds a binding, on the wildcard address of that
                // device's address family; later registrations add none, whatever their family.
                if (listener.PortBindings.Count == 0)
                {
                    var any = device.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
                    listener.PortBindings.Add(new IPEndPoint(any, Port));
                }

                // Dictionary.Add throws ArgumentException for a device that is already registered.
                registrations.Add(device, callback);
            }
        }

        public void Unregister(IPAddress device)
        {
            lock (registrations)
            {
                registrations.Remove(device);

                // Releasing the binding when the last device leaves lets the next Register bind
                // again and pick up any new Port value.
                if (registrations.Count == 0)
                {
                    listener.PortBindings.Clear();
                }
            }
        }

        public void Unregister()
        {
            lock (registrations)
            {
                // Drops every registration and port binding in one locked step.
                registrations.Clear();
                listener.PortBindings.Clear();
            }
        }
    }
}
