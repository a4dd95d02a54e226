/*
 * Resolves a PC-connected device by trying up to three sub-resolvers in a fixed order: the WS
 * resolver, then the SNMP proxy component, then WMI. Each one is gated by a skip flag that is read
 * from configuration on every call. The first non-null result is the one returned. Later resolvers
 * may still run and publish their own events, but WMI runs only when nothing has been found yet.
 * Exceptions from each sub-resolver are captured and logged only when the whole attempt finds
 * nothing.
 */
namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using System;
    using System.Collections.Generic;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// ResolverMethodPCComponent -- the component that coordinates
    /// resolving a PC connected device node.
    /// </summary>
    public class ResolverMethodPCComponent : AbstractMoabResolverMethod
    {
        #region private constants
        /// <summary>
        /// Mutable public static field, returned by MethodName.
        /// </summary>
        public static string COMPONENT_NAME = "ResolverMethodPC";
        #endregion

        #region Private data members

        /// <summary>
        /// Class to resolve a device node.
        /// </summary>
        private ResolverMethodHpProxyComponent hpProxyResolver;

        /// <summary>
        /// Resolver method for a node that understands WMI.
        /// </summary>
        private ResolverMethodWmiComponent wmiResolver;

        private WSResolver wsResolver;

        /// <summary>
        /// the event router to send out discovered printers
        /// </summary>
        private IEventRouter iEventRouter;

        /// <summary>
        /// the DiscoverySettings ResolverMethod Configurations for all resolver methods
        /// </summary>
        private IDiscoveryManager iDiscoveryManager;

        /// <summary>
        /// These are configuration keys whose values "yes" or "no" are read by
        /// GetConfigurationSkipItem.
        /// </summary>
        private const string SkipProxyString = "SkipProxy";
        private const string SkipWMIString = "SkipWMI";
        private const string SkipWSString = "SkipWS";

        /// <summary>
        /// The Managed Unit Type for this method
        /// </summary>
        private Type mut = typeof(PCConnectedDeviceID);
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolverMethodPCComponent"/> class.
        /// </summary>
        /// <param name="resolverManagerPlus">
        /// The resolver Manager plus.
        /// </param>
        public ResolverMethodPCComponent(IResolverManagerPlus resolverManagerPlus,
            IEventRouter iEventRouter, IDiscoveryManager iDiscoveryManager, ResolverMethodHpProxyComponent hpProxyResolver,
         ResolverMethodWmiComponent wmiResolver, WSResolver wsResolver)
            : base(resolverManagerPlus)
        {
            this.Initialize(iEventRouter, iDiscoveryManager, hpProxyResolver, wmiResolver, wsResolver);
        }
        #endregion

        #region Configuration management

        /// <summary>
        /// Helper for constructors.
        /// </summary>
        private void Initialize(IEventRouter iEventRouter, IDiscoveryManager iDiscoveryManager,
            ResolverMethodHpProxyComponent hpProxyResolver, ResolverMethodWmiComponent wmiResolver, WSResolver wsResolver)
        {
            this.iEventRouter = iEventRouter;
            this.iDiscoveryManager = iDiscoveryManager;

            // then  resolvers
            this.GetConfigDefaults();
            // The base-class Initialize is called before the sub-resolver fields are assigned.
            this.Initialize(this.resolverManagerPlus);
            this.hpProxyResolver = hpProxyResolver;
            this.wmiResolver = wmiResolver;
            this.wsResolver = wsResolver;
        }

        #endregion

        #region IResolver Members

        public override int CompareTo(Object obj)
        {
            // Returns 1 for every argument, including null and this same instance.
            return 1;
        }

        public override Type ManagedUnitType
        {
            get
            {
                return this.mut;
            }
        }

        public override string MethodName
        {
            get
            {
                return ResolverMethodPCComponent.COMPONENT_NAME;
            }
        }

        public override string Protocol
        {
            get
            {
                return "PCProxy/WMI/WS";
            }
        }

        public override ResolverSettings DefaultSettings
        {
            get
            {
                // This method has no settings of its own; reads return null and assignments are
                // discarded.
                return null;
            }

            set
            {

            }
        }

        public override NetworkNode ResolveNode(NetworkNode node, IXVEVO.Imaging.Wjp.Sdk.Core.Framework.CredentialList credentials)
        {
            return this.ResolveNode(node, credentials, null, null);
        }

        public override NetworkNode ResolveNode(NetworkNode node, IXVEVO.Imaging.Wjp.Sdk.Core.Framework.CredentialList credentials, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            // Log..
            Tracer.Debug("ResolveNode() - ENTRY");

            NetworkNode retVal = null;

            NetworkNode foundNode = null;
            // A null node returns null before any sub-resolver or configuration lookup runs.
            if (node == null)
            {
                // Log..
                Tracer.Debug("ResolveNode() - node is NULL");
                return null;
            }

            Exception ledmException = null;
            Exception hpProxyException = null;
            Exception wmiException = null;
            // The WS resolver runs when SkipWS is false, and also whenever the node already has a
            // ProbeMatch, even if SkipWS is true.
            if ((!SkipWS) || (node.ProbeMatch != null))
            {
                try
                {
                    Tracer.Debug("ResolveNode() - Trying LEDM Proxy Resolver");

                    // credentials is passed by reference, so a list replaced by the WS resolver is
                    // the one later handed to the proxy and WMI resolvers.
                    NetworkNodeCollection tempCol = this.wsResolver.ResolveNode(node, ref credentials);
                    if (tempCol != null && tempCol.Count > 0)
                    {
                        // The first node of the collection becomes the result. foundNode is always
                        // null at this point, so it takes this value.
                        retVal = tempCol[0];
                        if (foundNode == null)
                        {
                            foundNode = retVal;
                        }
                        // Every returned node is wrapped and published, not only the first.
                        // DeviceNode instances use the DeviceNode constructor; other nodes use the
                        // NetworkNode one.
                        foreach (NetworkNode nn in tempCol)
                        {
                            PcConnectedDeviceNode wsNode;
                            DeviceNode dn = nn as DeviceNode;
                            if (dn != null)
                            {
                                wsNode = new PcConnectedDeviceNode(dn);
                            }
                            else
                            {
                                wsNode = new PcConnectedDeviceNode(nn);
                            }


                            EventDiscoveryWsPcConnectedDeviceResolved wsProbeMatch =
                                new EventDiscoveryWsPcConnectedDeviceResolved(wsNode, credentials);
                            string message = "ResolveNode() - PC Connected Device Node Resolved: ";
                            Tracer.Debug(message + wsNode.ToString());
                            if (wsNode.DeviceModel != null)
                            {
                                message += wsNode.DeviceModel;
                            }

                            try
                            {
                                // If the router is paused, the event is republished with false so
                                // that it is not lost.
                                this.iEventRouter.PublishEvent(wsProbeMatch, true);
                            }
                            catch (EventRouterPausedException evre)
                            {
                                this.iEventRouter.PublishEvent(wsProbeMatch, false);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is kept and not rethrown, so a WS failure still lets the proxy
                    // and WMI attempts run.
                    ledmException = e;
                }
            }

            // The proxy resolver runs even when WS already found a node, and it publishes its own
            // events. For example, if WS finds A and the proxy finds B, both are published but A
            // is returned.
            if (!SkipProxy)
            {
                // IXVEVO Proxy Resolver.
                try
                {
                    Tracer.Debug("ResolveNode() - Trying HpProxy Resolver");
                    retVal = this.hpProxyResolver.ResolveNode(node, credentials);

                    if (foundNode == null)
                    {
                        foundNode = retVal;
                    }
                }
                catch (Exception e)
                {
                    hpProxyException = e;
                }
            }
            // if no retVal then go for WMI
            if (foundNode == null && !SkipWMI)
            {
                try
                {
                    Tracer.Debug("ResolveNode() - Trying WMI Resolver");
                    retVal = this.wmiResolver.ResolveNode(node, credentials);

                    if (foundNode == null)
                    {
                        foundNode = retVal;
                    }
                }
                catch (Exception e)
                {
                    wmiException = e;
                }

            }



            if (foundNode != null)
            {
                // Log..
                Tracer.Debug("ResolveNode() - EXIT");
                // foundNode is returned rather than retVal, so the first successful resolver's
                // node wins over later ones.
                return foundNode;
            }
            else
            {

                Tracer.Info("ResolveNode() - completed without finding anything " + node.ToString());
                // Captured exceptions are logged only on this path; when a node was found, they
                // are dropped.
                if (ledmException != null)
                {
                    Tracer.Error("ResolveNode() - Exception Caught for ledmProxyResolver: " + ledmException.ToString());
                }

                if (hpProxyException != null)
                {
                    Tracer.Error("ResolveNode() - Exception Caught for hpProxyResolver.ResolveNode: " + hpProxyException.ToString());
                }

                if (wmiException != null)
                {
                    Tracer.Error("ResolveNode() - Exception Caught for wmiResolver.ResolveNode: " + wmiException.ToString());

                }
                return (NetworkNode)null;
            }
        }

        /// <summary>
        /// Overwrites a single string item in the configuration store.
        /// </summary>
        private void SetConfigurationItem(string itemName, string value)
        {
            ConfigurationHelper cm = ConfigurationHelper.Instance;
            ConfigurationItemString skipProxyKey = new ConfigurationItemString(itemName, null);
            skipProxyKey.StringValue = value;
            cm.SetConfigurationItem(skipProxyKey);
        }

        /// <summary>
        /// Returns true only for a value equal to "yes" ignoring case, so "YES" gives true and
        /// "true" gives false. A missing or null value writes the default back as "yes" or "no" and
        /// returns that default. If there is no configuration instance, the default is returned
        /// without writing.
        /// </summary>
        private bool GetConfigurationSkipItem(string itemName, bool defaultValue)
        {
            IConfigurable cm = ConfigurationHelper.Instance;
            if (cm != null)
            {
                // Convert the answer to a configurationString if legal
                ConfigurationItemString cstr = cm.GetConfigurationItem(itemName, null) as ConfigurationItemString;

                // If we succeed in converting the answer and the contents are good
                if (cstr != null && cstr.StringValue != null)
                {
                    return ("yes".Equals(cstr.StringValue.ToLowerInvariant()));
                }
                this.SetConfigurationItem(itemName, (defaultValue ? "yes" : "no"));
            }

            return defaultValue;
        }

        public bool SkipProxy
        {
            get
            {
                // Defaults to false, so the proxy resolver runs unless configuration says "yes".
                return GetConfigurationSkipItem(SkipProxyString, false);
            }
            set
            {
                SetConfigurationItem(SkipProxyString, (value ? "yes" : "no"));
            }
        }
        public bool SkipWMI
        {
            get
            {
                // Defaults to true, so WMI is skipped unless configuration sets this key to
                // something other than "yes".
                return this.GetConfigurationSkipItem(SkipWMIString, true);
            }
            set
            {
                this.SetConfigurationItem(SkipWMIString, (value ? "yes" : "no"));
            }
        }
        public bool SkipWS
        {
            get
            {
                return GetConfigurationSkipItem(SkipWSString, false);
            }
            set
            {
                SetConfigurationItem(SkipWSString, value ? "yes" : "no");
            }
        }

        /// <summary>
        /// For each guy that uses the config manager, determine whether or not 
        /// it (a, b, c, d) is installed. If it is not present, then the 
        /// config manager will use the current set of defaults 
        /// </summary>
        /// <returns>true - configurables present</returns>
        private bool GetConfigDefaults()
        {
            // Reads nothing and always reports success; Initialize ignores the result.
            return true;
        }

        #endregion
    }
}
