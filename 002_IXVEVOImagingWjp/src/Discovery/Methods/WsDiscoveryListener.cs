using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
	/// <summary>
	/// 
	/// The WS-Discovery listener.  Listens for WS-Discovery hello messages on UDP port 3702.
	/// 
	/// </summary>
	public class WsDiscoveryListener : IListener, IDisposable
	{
		/// <summary>
		/// Published as Name and used as the subscription key, and recorded on each built node as
		/// its discovery method, so renaming the class changes all three.
		/// </summary>
		public static string NAME = typeof(WsDiscoveryListener).Name;
		private static object lockObj = new Object();

		/// <summary>
		/// The tracer is created for the base listener type, so this class's messages are logged
		/// under that type's name.
		/// </summary>
		private ITracer tracer = InstrumentationFactory.CreateTracer(typeof(BaseWsDiscoveryListener));
		private IDiscovery discovery;
		private IEventRouter eventRouter;

		/// <summary>
		/// The base listener is a shared instance that Dispose releases and sets to null, so Start,
		/// Stop and the proxy methods must not be called after Dispose.
		/// </summary>
		private BaseWsDiscoveryListener listener = BaseWsDiscoveryListener.Instance;

		private ListenerState state = ListenerState.Stopped;

		public WsDiscoveryListener(IDiscovery discovery, IEventRouter eventRouter)
		{
			this.discovery = discovery;
			this.eventRouter = eventRouter;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The state is marked stopped before the listener is released, but no Unsubscribe
				// is made here.
				this.State = ListenerState.Stopped;

				if (null != this.listener)
				{
					this.listener.Dispose();
					this.listener = null;
				}
			}
		}

		public string Name { get { return NAME; } }

		public ListenerState State { get { return this.state; } set { this.state = value; } }

		public void Start()
		{
			tracer.Debug("Start() - Starting WS-Discovery Listener");
			this.State = ListenerState.Running;
			// The state is set to Running before subscribing, so it already reads Running if
			// Subscribe throws.
			this.listener.Subscribe(Name, 3702, ProcessMessage);
        }

		public void Stop()
		{
			tracer.Debug("Stop() - Stopping WS-Discvoery Listener");
			this.State = ListenerState.Stopped;
			this.listener.Unsubscribe(Name, 3702);
        }

        public void StartLEDMProxy()
        {
            tracer.Debug("StartLEDMProxy() - Starting WS-Discovery Listener for LEDM Proxy");
            // The proxy subscription uses the same name and callback as the main one, but it does
            // not change State.
            this.listener.Subscribe(Name, WSHelper.LedmProxyListenerPort, ProcessMessage);
        }

        public void StopLEDMProxy()
        {
            tracer.Debug("StopLEDMProxy() - Stopping WS-Discvoery Listener for LEDM Proxy");
            this.listener.Unsubscribe(Name, WSHelper.LedmProxyListenerPort);
        }

		/// <summary>
		/// The payload is decoded as ASCII, so the string checks below only see the bytes of the
		/// ASCII range as they are.
		/// </summary>
		private void ProcessMessage(byte[] bytesReceived, IPEndPoint address)
		{
			string responseStr = Encoding.ASCII.GetString(bytesReceived);
			if (WSHelper.IsHello(responseStr) && WSHelper.IsHPDevice(responseStr))
			{
				// At this point it is assumed discovery of only IXVEVO devices is desired, or we're on the feature directory probe port. This is checked
				// at a higher level

				XmlDocument probeMatch = discovery.Probe(address.Address);
				// A failed probe drops the announcement without an event; a later hello from the
				// same device is needed to try again.
				if (null == probeMatch)
				{
					tracer.Debug("ProcessMessage() - ThreadPoolCallbackProbe: ProbeMatch was NULL!");
					return;
				}
				NetworkNode node = GetNetworkNodeFromXmlDocument(probeMatch);
				if (null == node)
				{
					tracer.Error("ProcessMessage() - ThreadPoolCallbackProbe: GetNetworkNodeFromXmlDocument returned NULL!");
					return;
				}

				tracer.Debug("ProcessMessage() - ThreadPoolCallbackProbe: sending EventDiscoveryNodeDiscovered");

				// The raw hello text travels with the event next to the node built from the probe
				// match.
				EventDiscoveryNodeDiscovered e_event = new EventDiscoveryNodeDiscovered(node, null, responseStr);

				eventRouter.PublishEvent((Event)e_event);
			}
		}

		#region class WSHelper

        /// <summary>
        /// Returns null only for a null document; otherwise a node is always returned, even when no
        /// address can be read from the probe match.
        /// </summary>
        internal static NetworkNode GetNetworkNodeFromXmlDocument(XmlDocument probeMatch)
		{
			if (null == probeMatch)
			{
				return null;
			}

			NetworkNode net = new NetworkNode();
			// The first-discovered time uses local time, the same as the times set by DbWrapper.
			net.TimeDiscoveredFirst = DateTime.Now;
            net.AddressIpv4 = WSHelper.GetIpv4AddressFromProbeMatch(probeMatch.DocumentElement);
            var ipv6addressesFromProbeMatch = WSHelper.GetIpv6AddressFromProbeMatch(probeMatch.DocumentElement);
            WSHelper.AddIpv6Address(net, ipv6addressesFromProbeMatch);
			net.DiscoveryMethods.Add(NAME);
			net.LastDiscoveryMethod = NAME;
			// This fixed GUID marks nodes found by this listener, so every such node carries the
			// same GuidDiscovery.
			net.GuidDiscovery = new Guid("CB23B5F2-CC7A-4709-A253-C363BC378A45");
			net.ManagedUnitType = typeof(MuiID);
			net.ProbeMatch = probeMatch;

			return net;
		}
		#endregion //class WSHelper

	}
    /// <summary>
    /// Implementation of Hostname resolver family.
    /// </summary>
    public class ResolverMethodHostnameComponent : AbstractResolverMethod
    {
        private const string COMPONENT_NAME = "ResolverMethodHostname";
        private IDns iDns;
        private Type mut = typeof(MuiID);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iDns">IDns client that has access to the DNS.</param>
        public ResolverMethodHostnameComponent(IDns iDns, IResolverManagerPlus resolverManagerPlus)
            : base(resolverManagerPlus)
        {
            this.iDns = iDns;
        }

        public override int CompareTo(object obj)
        {
            // This always returns -1, so this method never compares as equal to, or after, any
            // other one when methods are sorted.
            return -1;
        }

        public override Type ManagedUnitType { get { return mut;} }

        /// <summary>
        /// Gets the name of the resolver method.
        /// </summary>
        public override string MethodName { get { return COMPONENT_NAME; } }

        public override string Protocol { get { return "DNS"; } }

        public override ResolverSettings DefaultSettings
        {
            get
            {
                // There are no default settings; the setter ignores any value given to it.
                return null;
            }
            set { }
        }

        /// <summary>
        /// Resolves the node through DNS: the IP address from the hostname, or the hostname
        /// from the IP address.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        public override NetworkNode ResolveNode(NetworkNode node, CredentialList credentials)
        {
            return ResolveNode(node, credentials, null, null);
        }

        /// <summary>
        /// The OID collection and the model list are not used; this overload only does DNS lookups.
        /// </summary>
        public override NetworkNode ResolveNode(NetworkNode node, CredentialList credentials, 
            IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            // In the probematch, we have either an IP or a hostname.
            if (null == node.AddressIpv4)
            {
                if (null == node.Hostname)
                {
                    return null;
                }

                // Try to resolve the Ip Address
                this.ResolveHostNameIp(node);

                if (null == node.AddressIpv4)
                {
                    // A lookup that gives no address returns null, because discovery cannot go on
                    // without an IPv4 address.
                    Tracer.Warning("Could not resolve IP address for Hostname " + node.Hostname);
                    return null;
                }
            }
            else
            {
                // Try to resolve the Hostname
                node.Hostname = this.ResolveIpHostName(node.AddressIpv4);
                // A name that is empty or only the address text counts as unresolved, so the node
                // is dropped even when its IP is known.
                if (null == node.Hostname || string.Empty.Equals(node.Hostname))
                {
                    node.Hostname = null;

                    // This branch is only reached when AddressIpv4 was non-null, so the plain
                    // message below never runs.
                    if (null != node.AddressIpv4)
                    {
                        Tracer.Warning("Could not resolve Hostname for IP: " + node.AddressIpv4.ToString());
                    }
                    else
                    {
                        Tracer.Warning("Could not resolve Hostname");
                    }

                    return null;
                }
            }

            // If the node was resolved, add the MethodName
            // to the list of resolver method names.
            if (null != node)
            {
                // A null node would already have failed at the first check, so this test always
                // passes.
                node.AddResolverMethod(COMPONENT_NAME);
            }

            return node;
        }

        /// <summary>
        /// Attempts to resolve a hostname to an IP address. For the purposes of discovery then if no IP cannot be resolved
        /// then discovery cannot occur
        /// </summary>
        /// <param name="node"></param>
        private void ResolveHostNameIp(NetworkNode node)
        {
            IPHostEntry hostEntry = null;

            try
            {
                hostEntry = this.iDns.GetHostEntry(node.Hostname);
            }
            catch (DnsException dnsException)
            {
                Tracer.Warning("Error occurred in ResolveHostNameIp()", dnsException);
            }
            finally
            {
                // This runs in finally, so a DnsException still leads here and clears AddressIpv4,
                // while other exceptions clear it and are then passed on.
                if (null != hostEntry && null != hostEntry.AddressList && hostEntry.AddressList.Length > 0)
                {
                    // Only the first returned address is kept, and the host name is replaced by
                    // the name DNS reports, for example an alias giving way to its canonical name.
                    node.AddressIpv4 = hostEntry.AddressList[0];
                    node.Hostname = hostEntry.HostName;
                }
                else
                {
                    // Ensure AddressIpv4 is set to null
                    node.AddressIpv4 = null;
                }
            }
        }

        /// <summary>
        /// Attempts to resolve an IP Address to a hostname.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        private string ResolveIpHostName(IPAddress ipAddress)
        {
            IPHostEntry hostEntry = null;
            string hostName = null;

            try
            {
                hostEntry = this.iDns.GetHostEntry(ipAddress);
            }
            catch (DnsException dnsException)
            {
                Tracer.Warning("Error occurred in ResolveIpHostName()", dnsException);
            }
            finally
            {
                if (null != hostEntry && null != hostEntry.HostName && !hostEntry.HostName.Equals(ipAddress.ToString()))
                {
                    hostName = hostEntry.HostName;
                }
            }
            return hostName;
        }
    }
}
