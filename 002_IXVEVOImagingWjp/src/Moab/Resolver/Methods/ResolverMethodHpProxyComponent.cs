/*
 * Resolves a network node over SNMP version 1 through a proxy and publishes what it finds.
 * ResolveNode builds a candidate list from the caller's SNMPv1 credentials plus the configured
 * default community name. ResolveNodeV1 tries those credentials in order against the shared
 * SnmpHpProxyResolver until one returns a collection. Each resolved node is tagged, wrapped as a
 * PcConnectedDeviceNode and published through the event router, and the last wrapped node is
 * returned. The constructor loads SNMP timeout, port and retries from configuration before it
 * builds the SNMP resolver, so configured values reach that resolver.
 */
namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using System;
    using System.Collections.Concurrent;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
    using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Discovery.Library;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// ResolverMethodHpProxyComponent -- the component that coordinates
    /// resolving an IXVEVO Proxy device node.
    /// </summary>
    public class ResolverMethodHpProxyComponent
    {
        #region private constants
        /// <summary>
        /// Appended to the node's LastDiscoveryMethod to form MoeNameLastDiscoverTime; for example
        /// "X" becomes "X_LASTDISCOVERTIME".
        /// </summary>
        private const string LASTDISCOVERTIME = "_LASTDISCOVERTIME";

        /// <summary>
        /// Private Resolver method name
        /// </summary>
        private const string COMPONENT_NAME = "ResolverMethodHpProxy";

        #endregion

        #region Private data members

        /// <summary>
        /// Static and reassigned by every constructor, so all instances share the tracer created
        /// most recently.
        /// </summary>
        private static ITracer Tracer;
        /// <summary>
        /// Class to resolve a device node.
        /// </summary>
        private SnmpHpProxyResolver snmpResolver;

        /// <summary>
        /// the event router to send out discovered printers
        /// </summary>
        private IEventRouter iEventRouter;

        /// <summary>
        /// the InitiateDiscoveryManager
        /// </summary>
        private IDiscoveryManager iDiscoveryManager;

        /// <summary>
        /// Holds the SNMP timeout, port, retries and default community name. GetConfigDefaults
        /// overwrites the numeric fields from configuration, and GetV1Creds reads
        /// DeviceCredential.CommunityName on every resolve.
        /// </summary>
        private ResolverSettingsDevice defSettings = new ResolverSettingsDevice();

        /// <summary>
        /// The Managed Unit Type for this method
        /// </summary>
        private Type mut = typeof(PCConnectedDeviceID);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolverMethodHpProxyComponent"/> class.
        /// </summary>
        public ResolverMethodHpProxyComponent(ISnmp iSnmp,
            IEventRouter iEventRouter, IDiscoveryManager iDiscoveryManager)
        {
            Guard.ArgumentNotNull(iEventRouter, "iEventRouter");

            ResolverMethodHpProxyComponent.Tracer = InstrumentationFactory.CreateTracer(typeof(ResolverMethodHpProxyComponent));

            // Configuration must be read before snmpResolver is built below, because the timeout,
            // port and retries are passed to it only once. If any value is missing or unreadable,
            // the current defaults are written back to configuration.
            if (!this.GetConfigDefaults())
            {
                this.SetConfigDefaults();
            }

            this.iEventRouter = iEventRouter;
            this.iDiscoveryManager = iDiscoveryManager;
            // The resolver keeps the timeout, port and retries it is given here. A later
            // DefaultSettings assignment changes defSettings and the stored configuration, but it
            // does not rebuild this object.
            this.snmpResolver = new SnmpHpProxyResolver(this.defSettings.SnmpTimeout, this.defSettings.SnmpPort,
                this.defSettings.SnmpRetries, iSnmp);
        }

        #endregion

        #region IResolver Members

        public ResolverSettings DefaultSettings
        {
            get
            {
                // Returns the live settings object, so changes made through the returned reference
                // are seen by GetV1Creds on the next resolve.
                return this.defSettings;
            }

            set
            {
                // A null value or any other ResolverSettings subtype fails this cast and is
                // rejected with a DiscoveryException, leaving the old settings in place.
                ResolverSettingsDevice NewSettings = value as ResolverSettingsDevice;
                if (NewSettings == null)
                {
                    throw new DiscoveryException("Not of Type " + typeof(ResolverSettingsDevice).FullName);
                }

                this.defSettings = NewSettings;
                // Persists the new values to configuration; the bool result is ignored.
                this.SetConfigDefaults();
            }
        }

        /// <summary>
        /// Returns null when no credential yields any node. Otherwise every resolved node is
        /// published as an event, and only the last wrapped node is returned to the caller.
        /// </summary>
        public NetworkNode ResolveNode(NetworkNode node, CredentialList credentials)
        {
            // Log..
            ResolverMethodHpProxyComponent.Tracer.Debug("ResolveNode() - ENTRY");

            NetworkNodeCollection nnc = null;

            // ResolveNodeV1 fills this list with the one credential that produced a result (at
            // most one, because it stops at the first success). The list is attached to every
            // published event.
            CredentialList validCredentials = new CredentialList();

            // V1
            if (nnc == null)
            {
                // nnc is null at this point, so the SNMPv1 attempt always runs.
                nnc = this.ResolveNodeV1(node, credentials, validCredentials);
            }

            // An empty collection is treated the same as null. That case happens when a credential
            // succeeded but the device reported no nodes.
            if (nnc != null && nnc.Count > 0)
            {                
                PcConnectedDeviceNode dn = null;
                foreach (DeviceNode n in nnc)
                {                    
                    // Every node is stamped with the managed unit type PCConnectedDeviceID and
                    // this component's method name before it is wrapped. The wrapper therefore
                    // sees these values if the PcConnectedDeviceNode constructor copies them.
                    n.ManagedUnitType = this.mut;
                    n.AddResolverMethod(COMPONENT_NAME);
                    n.MoeNameLastDiscoverTime = n.LastDiscoveryMethod + LASTDISCOVERTIME;
                    // convert device node to PC connected device node
                    dn = new PcConnectedDeviceNode(n);

                    EventDiscoverySnmpPcConnectedDeviceResolved probeMatch = new EventDiscoverySnmpPcConnectedDeviceResolved(dn, validCredentials);

                    string message = "ResolveNode() - PC Connected Device Node Resolved: ";                    
                    ResolverMethodHpProxyComponent.Tracer.Debug(message + dn.ToString());
                    if (dn.DeviceModel != null)
                    {
                        message += dn.DeviceModel;
                    }

                    try
                    {
                        // The event is published with true first. If the router is paused and
                        // throws EventRouterPausedException, the same event is published again
                        // with false, so a pause does not drop it.
                        this.iEventRouter.PublishEvent(probeMatch, true);
                    }
                    catch (EventRouterPausedException evre)
                    {
                        this.iEventRouter.PublishEvent(probeMatch, false);
                    }
                }

                // Log..
                ResolverMethodHpProxyComponent.Tracer.Debug("ResolveNode() - EXIT");
                // dn holds the wrapper for the last node in the collection. For a collection of
                // three nodes, all three are published and the third is returned.
                return dn;
            }
            else
            {
                // Log..
                ResolverMethodHpProxyComponent.Tracer.Debug("ResolveNode() - EXIT - Resolved nothing");
                return (NetworkNode)null;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Tries each SNMPv1 credential in list order. An ArgumentNullException is logged and a
        /// DiscoveryException is swallowed; both move on to the next credential. Any other
        /// exception propagates to ResolveNode. The first non-null collection, even an empty one,
        /// ends the loop and records that credential in validCreds.
        /// </summary>
        private NetworkNodeCollection ResolveNodeV1(NetworkNode node, CredentialList creds, CredentialList validCreds)
        {
            NetworkNodeCollection nnc = null;
            foreach (Credential c in this.GetV1Creds(creds))
            {
                try
                {
                    // The cast succeeds because GetV1Creds adds only SnmpV1GetCredential instances
                    // to the list.
                    nnc = this.snmpResolver.ResolveNodeV1(node, (SnmpV1GetCredential)c);
                }
                catch (ArgumentNullException argument_null_exception)
                {
                    ResolverMethodHpProxyComponent.Tracer.Warning("ResolveNodeV1() - ArgumentNullException was caught", argument_null_exception);
                }
                catch (DiscoveryException dexception)
                {
                    for (Exception except = dexception.InnerException; except != null; except = except.InnerException)
                    {
                    }
                }
                if (nnc != null)
                {
                    validCreds.Add(c);
                    break;
                }
            }
            return nnc;
        }

        /// <summary>
        /// Mirrors ResolveNodeV1 for SNMPv3 credentials. It returns null at once when GetV3Creds
        /// finds no SnmpV3Credential in the input.
        /// </summary>
        private NetworkNodeCollection ResolveNodeV3(NetworkNode node, CredentialList creds, CredentialList validCreds)
        {
            NetworkNodeCollection nnc = null;
            CredentialList v3Creds = this.GetV3Creds(creds);

            if (v3Creds == null)
            {
                return null;
            }

            foreach (Credential c in v3Creds)
            {
                try
                {
                    nnc = this.snmpResolver.ResolveNodeV3(node, (SnmpV3Credential)c);
                }
                catch (ArgumentNullException argument_null_exception)
                {
                    ResolverMethodHpProxyComponent.Tracer.Warning("ResolveNodeV3() - ArgumentNullException was caught", argument_null_exception);
                }
                catch (DiscoveryException dexception)
                {
                    for (Exception except = dexception.InnerException; except != null; except = except.InnerException)
                    {
                    }
                }
                if (nnc != null)
                {
                    validCreds.Add(c);
                    break;
                }
            }
            return nnc;
        }

        private bool V3Enabled()
        {
            // Asks the discovery manager whether the SnmpV3 protocol is enabled.
            return this.iDiscoveryManager.GetProtocol(Protocol.SnmpV3);
        }

        /// <summary>
        /// Keeps only SnmpV1GetCredential entries, in their original order, and appends the default
        /// community unless a credential already carries it. For example, with input [v1 "a", v3,
        /// v1 "b"] and default "c" the result is ["a", "b", "c"]; with default "b" it is ["a",
        /// "b"]. A null input yields just the default.
        /// </summary>
        private CredentialList GetV1Creds(CredentialList credList)
        {
            CredentialList v1list = new CredentialList();

            bool credExists = false;
            if (credList != null)
            {
                foreach (Credential cred in credList)
                {
                    SnmpV1GetCredential snmpCred = cred as SnmpV1GetCredential;
                    if (snmpCred != null)
                    {
                        // The comparison uses string equality, so it is case-sensitive.
                        if (snmpCred.CommunityName == this.defSettings.DeviceCredential.CommunityName)
                        {
                        	credExists = true;
                        }
                        // always grab the creds from creds, later if they are in the same network
                        // or the same subnet, the credential list can expand if necessary.
                        v1list.Add(cred);
                    }
                }
            }
            if (!credExists)
            {
                v1list.Add(new SnmpV1GetCredential(this.defSettings.DeviceCredential.CommunityName));
            }
            return v1list;
        }

        /// <summary>
        /// Unlike GetV1Creds, this returns null rather than an empty list when there are no SNMPv3
        /// credentials, and it adds no default.
        /// </summary>
        private CredentialList GetV3Creds(CredentialList credList)
        {
            CredentialList v3list = null;

            // For now we are grabbing any V3 credentials that are passed in to the resolve.
            if (credList != null)
            {
                foreach (Credential cred in credList)
                {
                    if (cred is SnmpV3Credential)
                    {
                        // always grab the creds from creds, later if they are in the same network
                        // or the same subnet, the credential list can expand if necessary.
                        if (v3list == null)
                        {
                        	v3list = new CredentialList();
                        }
                        v3list.Add(cred);
                    }
                }
            }
            return v3list;
        }
        #endregion

        #region Configuration management
        /// <summary>
        /// For each guy that uses the config manager, determine whether or not 
        /// it (a, b, c, d) is installed. If it is not present, then the 
        /// config manager will use the current set of defaults 
        /// </summary>
        /// <returns>true - configurables present</returns>
        private bool GetConfigDefaults()
        {
            try
            {
                ConfigurationHelper configSettings = ConfigurationHelper.Instance;

                if (configSettings == null)
                {
                    throw new ConfigurationException(
                        "GetConfigDefaults() - Error trying create ConfigurationHelper.");
                }

                // The three keys are read in order: timeout, then port, then retries. A missing
                // key returns false immediately, but values read before it have already been
                // applied. For example, if the timeout is present and the port is missing, the
                // timeout is updated while the port and retries keep their earlier values.
                ConfigurationItemString itemString = null;

                //  snmpTimeout   
                itemString =
                    (ConfigurationItemString)configSettings.GetConfigurationItem(
                            "ResolverMethodDevice.DefaultSnmpTimeout");
                if (itemString != null)
                {
                    try
                    {
                        // Convert.ToInt32 returns 0 for a null string. A non-numeric string
                        // throws, and that exception becomes a ConfigurationException that the
                        // outer catch turns into false.
                        this.defSettings.SnmpTimeout = Convert.ToInt32(itemString.StringValue);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationException(
                            "GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpTimeout value expected "
                            + "from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    ResolverMethodHpProxyComponent.Tracer.Debug("GetConfigDefaults() - DefaultSnmpTimeout not found in config file: ResolverMethodHpProxy.config.xml");
                    return false;
                }

                // snmpPort   
                itemString =
                    (ConfigurationItemString)configSettings.GetConfigurationItem(
                            "ResolverMethodDevice.DefaultSnmpPort");
                if (itemString != null)
                {
                    try
                    {
                        this.defSettings.SnmpPort = Convert.ToInt32(itemString.StringValue);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationException(
                            "GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpPort value expected "
                            + "from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    ResolverMethodHpProxyComponent.Tracer.Debug("GetConfigDefaults() - DefaultSnmpPort not found in config file: ResolverMethodHpProxy.config.xml");
                    return false;
                }

                // snmpRetries   
                itemString =
                    (ConfigurationItemString)configSettings.GetConfigurationItem(
                            "ResolverMethodDevice.DefaultSnmpRetries");
                if (itemString != null)
                {
                    try
                    {
                        this.defSettings.SnmpRetries = Convert.ToInt32(itemString.StringValue);
                    }
                    catch (Exception e)
                    {
                        throw new ConfigurationException(
                            "GetConfigDefaults() - ResolverMethodDevice.DefaultSnmpRetries value expected "
                            + "from DiscoverySettings.config.xml is integer");
                    }
                }
                else
                {
                    ResolverMethodHpProxyComponent.Tracer.Debug("GetConfigDefaults() - DefaultSnmpRetries not found in config file: ResolverMethodHpProxy.config.xml");
                    return false;
                }
            }
            catch (ConfigurationException configException)
            {
                ResolverMethodHpProxyComponent.Tracer.Warning(
                    "GetConfigDefaults() - Error in Config for ResolverMethodHpProxy",
                    configException);
                return false;
            }

            // Reached only when all three keys are present and parse as integers.
            return true;
        }

        /// <summary>
        /// Try and get the configuration settings, if one or more are not there then initialize 
        /// the current defaults into the config manager. So subsequent additions and edits are managed.
        /// </summary>
        /// <returns>true - defaults stored</returns>
        private bool SetConfigDefaults()
        {
            try
            {
                ConfigurationHelper configSettings = ConfigurationHelper.Instance;
                if (configSettings == null)
                {
                    throw new ConfigurationException(
                        "SetConfigDefaults() - Error trying create ConfigurationHelper.");
                }

                //  snmpTimeout   
                ConfigurationItemString configTimeout = new ConfigurationItemString("DefaultSnmpTimeout", null);
                configTimeout.StringValue = this.defSettings.SnmpTimeout.ToString();

                //  snmpPort   
                ConfigurationItemString configPort = new ConfigurationItemString("DefaultSnmpPort", null);
                configPort.StringValue = this.defSettings.SnmpPort.ToString();

                // communityName 
                ConfigurationItemString configCommunityName = new ConfigurationItemString(
                    "DefaultCommunityName",
                    null);
                configCommunityName.StringValue = this.defSettings.DeviceCredential.CommunityName;

                // snmpRetries   
                ConfigurationItemString configSnmpRetries = new ConfigurationItemString("DefaultSnmpRetries", null);
                configSnmpRetries.StringValue = this.defSettings.SnmpRetries.ToString();

                // All four items are built before any is written. A failure while building
                // therefore stores nothing, but a failure during these calls can leave earlier
                // items written.
                configSettings.SetConfigurationItem(configTimeout);
                configSettings.SetConfigurationItem(configPort);
                configSettings.SetConfigurationItem(configCommunityName);
                configSettings.SetConfigurationItem(configSnmpRetries);
            }
            catch (ConfigurationException configException)
            {
                ResolverMethodHpProxyComponent.Tracer.Warning(
                    "SetConfigDefaults() - Error in Config for ResolverMethodHpProxy",
                    configException);
                return false;
            }

            return true;
        }
        #endregion
    }
}
