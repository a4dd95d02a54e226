using System;

using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Communication.Throttle;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Manager;
using IXVEVO.Imaging.Wjp.Discovery.Methods;
using IXVEVO.Imaging.Wjp.Moab.Resolver;
using IXVEVO.Imaging.Wjp.Moab.Resolver.Methods;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.IndependentDiscovery
{
    /// <summary>
    /// Discovery
    /// </summary>
    public class IndyDiscovery : IDisposable
    {
        /// <summary>
        /// Process-wide singleton that builds and holds the discovery and resolution components.
        /// Disposing it clears the singleton.
        /// </summary>
        private bool disposed;

        private DiscoveryMethodSlpMulticastComponent slpMulticast;
        private DiscoveryMethodWsDiscoveryComponent wsDiscovery;
        private IDns iDns;
        private NetMfp netMfp;
        private ISnmp iSnmp;
        private static IndyDiscovery _instance;
        private static object syncLock = new object();
        private ResolverManagerComponent resolverManager;

        /// <summary>
        /// Gets the discovery manager.
        /// </summary>
        /// <value>
        /// The discovery manager.
        /// </value>
        public DiscoveryManagerComponent DiscoveryManager { get; private set; }

        /// <summary>
        /// Gets the event router.
        /// </summary>
        /// <value>
        /// The event router.
        /// </value>
        public IEventRouter EventRouter { get; private set; }

        /// <summary>
        /// Gets the SNMP resolver.
        /// </summary>
        /// <value>
        /// The SNMP resolver.
        /// </value>
        public ISnmpResolver SnmpResolver { get; private set; }

        /// <summary>
        /// Gets the resolver manager.
        /// </summary>
        /// <value>
        /// The resolver manager.
        /// </value>
        public IResolverManager ResolverManager { get; private set; }
        #region Singleton Constructor
        
        /// <summary>
        /// Gets the instance of IndyDiscovery class
        /// </summary>
        /// <value>
        /// Instance of IndyDiscovery
        /// </value>
        public static IndyDiscovery Instance
        {
            // Creation is checked under syncLock, so concurrent first calls build only one
            // instance.
            get
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new IndyDiscovery();
                    }
                }

                return _instance;
            }
        }


        /// <summary>
        /// Prevents a default instance of the <see cref="IndyDiscovery"/> class from being created.
        /// </summary>
        private IndyDiscovery()
        {
            // Order matters here. resolverManager, iDns, netMfp, EventRouter, DiscoveryManager and
            // iSnmp must all be assigned before RegisterPCConnectedDiscoveryAndResolutionMethods
            // and the components below run, because they take these as constructor arguments.
            resolverManager = new ResolverManagerComponent();

            // Reference implementation for Communication
            IPThrottle throttle = new IPThrottle();

            // Reference implementation for the Dns.
            iDns = new DnsComponent();

            // Reference implementation for the XML REST
            CommunicationWS.IXmlRest restXml = new CommunicationWS.XmlRest();

            // Set the performance tuning settings of WJP.
            PerformanceTuningSettings performanceTuning = PerformanceTuningSettings.Instance;

            // This is the object that propagates events that are raised during discovery and resolution.
            EventRouter = new EventRouter();

            // Reference implementation for NetMfp interface
            netMfp = new NetMfp(throttle, restXml);

            // This is the object that controls discovery and resolution.
            DiscoveryManager = new DiscoveryManagerComponent(resolverManager, EventRouter, performanceTuning);

            // Reference implementation for the Snmp.
            iSnmp = new Snmp(throttle);

            // The agent port is the Snmp component's SnmpPort setting, 161 (the standard SNMP agent port) by default.
            SnmpResolver = new SnmpNetworkDeviceResolver(1000, iSnmp.DefaultPort, 3, iSnmp);
            ResolverManager = resolverManager;

            // Create a DeviceResolver and register it with ResolverManager.
            bool check1 = true;

            // Create Discovery Methods.
            // (register PC Connectd methods)
            this.RegisterPCConnectedDiscoveryAndResolutionMethods();

            // Several components from here on are kept only in locals, and this class holds no
            // further reference to them.
            ResolverMethodDeviceComponent methodDevice = new ResolverMethodDeviceComponent(resolverManager, SnmpResolver, netMfp, netMfp, DiscoveryManager, EventRouter, check1);

            slpMulticast = new DiscoveryMethodSlpMulticastComponent(DiscoveryManager, EventRouter);

            DiscoveryMethodIpRangeComponent methodIpRange = new DiscoveryMethodIpRangeComponent(DiscoveryManager, EventRouter, performanceTuning);

            wsDiscovery = new DiscoveryMethodWsDiscoveryComponent(DiscoveryManager, EventRouter, netMfp);

            DiscoveryMethodBroadcastComponent methodBroadcast = new DiscoveryMethodBroadcastComponent(DiscoveryManager, EventRouter, iSnmp);

            FileVault fileVault = new FileVault();

            DiscoveryMethodSpecifiedAddressComponent methodSpecifiedAddress = new DiscoveryMethodSpecifiedAddressComponent(DiscoveryManager, EventRouter, fileVault, performanceTuning);

            DiscoveryMethodActiveDirectoryComponent methodActiveDirectory = new DiscoveryMethodActiveDirectoryComponent(new ActiveDirectoryComponent(), iDns, DiscoveryManager, EventRouter, performanceTuning);
        }

        /// <summary>
        /// Registers the PC connected discovery and resolution methods.
        /// </summary>
        public void RegisterPCConnectedDiscoveryAndResolutionMethods()
        {
            // Reads iSnmp, iDns, netMfp, resolverManager, EventRouter and DiscoveryManager, so it
            // must not run before the constructor has set them. Each call builds a new set of
            // components.
            ResolverMethodHpProxyComponent methodHpProxy = new ResolverMethodHpProxyComponent(iSnmp, EventRouter, DiscoveryManager);

            ResolverMethodWmiComponent methodWmi = new ResolverMethodWmiComponent(iDns, EventRouter);

            WSResolver webServicesResolver = new WSResolver(netMfp, netMfp, true, true, true);

            ResolverMethodPCComponent methodPC =
                new ResolverMethodPCComponent(resolverManager, EventRouter, DiscoveryManager, methodHpProxy, methodWmi, webServicesResolver);

            //Domain Discovery
            NetApiComponent netApi = new NetApiComponent();

            DiscoveryMethodDomainComponent methodDomain = new DiscoveryMethodDomainComponent(DiscoveryManager, EventRouter, netApi);
        }

        /// <summary>
        /// Sets the AD component.
        /// </summary>
        /// <param name="adComponent">The ad component.</param>
        public void SetADComponent(IActiveDirectory adComponent)
        {
            // The method is found by its MethodName text. If a method with that name is not a
            // DiscoveryMethodActiveDirectoryComponent, the as-cast gives null and the call throws.
            // After Dispose, DiscoveryManager is null and this line throws.
            IDiscoveryMethod[] discoveryMethodArray = (IDiscoveryMethod[])DiscoveryManager.GetDiscoveryMethods().ToArray(typeof(IDiscoveryMethod));

            foreach (var discMethod in discoveryMethodArray)
            {
                if (discMethod.MethodName == "Active Directory")
                {
                    (discMethod as DiscoveryMethodActiveDirectoryComponent).SetADComponent(adComponent);
                }
            }
        }

        ~IndyDiscovery()
        {
            // Dispose(false) releases nothing, since every field is managed.
            Dispose(false);
        }
        #endregion Singleton Constructor

        #region IDisposable Members

        /// <summary>
        /// Executes application-defined tasks associated with releasing or resetting resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Releases the unmanaged resources used by the 
        /// <see cref="IXVEVO.IndependentDiscovery.IndyDiscovery"/> and 
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release
        /// only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Only the disposing path does anything. DiscoveryManager is disposed before the
            // discovery methods, and EventRouter last.
            if (disposing)
            {
                if (!disposed)
                {
                    if (DiscoveryManager != null)
                    {
                        DiscoveryManager.Dispose();
                        DiscoveryManager = null;
                    }

                    if (slpMulticast != null)
                    {
                        slpMulticast.Dispose();
                        slpMulticast = null;
                    }

                    if (wsDiscovery != null)
                    {
                        wsDiscovery.Dispose();
                        wsDiscovery = null;
                    }

                    // The property is typed as the interface, so the cast relies on the
                    // constructor having assigned an EventRouter.
                    if (EventRouter != null)
                    {
                        ((EventRouter)EventRouter).Dispose();
                        EventRouter = null;
                    }

                    lock (syncLock)
                    {
                        // Cleared under the same lock Instance uses, so the next Instance call
                        // builds a fresh set of components.
                        _instance = null;
                    }
                }

                // Later Dispose calls skip the release block.
                disposed = true;
            }
        }
        #endregion
    }
}
