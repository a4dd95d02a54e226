using System;
using System.Configuration;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Web.Services;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

using ConfigurationException = IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ConfigurationException;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// WSDiscovery Component to enable Network Discovery using WSDiscovery protocol
    /// </summary>
    public class DiscoveryMethodWsDiscoveryComponent : AbstractDiscoveryMethod, IListenerDiscovery, IDiscoveryMethodPlus, IDiscoveryMethod, IDisposable
    {
        /// <summary>
        /// WSDiscovery Component Name
        /// </summary>
        public static string COMPONENT_NAME = "WS Discovery";

        /// <summary>
        /// Tracer object for logging.
        /// </summary>
        private static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodWsDiscoveryComponent));
        
        /// <summary>
        /// Object to lock on to ensure only one discovery runs at a time
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Default Settings for WSDiscovery discovery method
        /// </summary>
        private DiscoverySettingsWsDiscovery defaultSettings;

        /// <summary>
        /// Listener Enabled flag for WSDiscovery discovery method
        /// </summary>
        private bool listenerEnabled = false;

        /// <summary>
        /// the wsd listener object
        /// </summary>
        private WsDiscoveryListener wsListener;

        /// <summary>
        /// WSDiscovery Discovery Component provider 
        /// </summary>
        private IDiscovery discovery;

        /// <summary>
        /// Number of Nodes Discovered
        /// </summary>
        private int nodesDiscovered = 0;

        /// <summary>
        /// Percent of discovery complete
        /// </summary>
        private int percentComplete = 0;

        /// <summary>
        /// Listener GUID - uniquely identifies this discovery method.
        /// </summary>
        private Guid listenerGuid = new Guid("CB23B5F2-CC7A-4709-A253-C363BC378A45");

        /// <summary>
        /// Listener Proxy Enabled flag
        /// </summary>
        private bool _ledmProxyListenerEnabled = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="discoveryManagerPlus">discovery manager provider object</param>
        /// <param name="eventRouter">event router provider object</param>
        /// <param name="discovery">wsdiscovery provider object</param>
        public DiscoveryMethodWsDiscoveryComponent(IDiscoveryManagerPlus discoveryManagerPlus, IEventRouter eventRouter, IDiscovery discovery)
            : base(discoveryManagerPlus, eventRouter)
        {
            this.discovery = discovery;

            this.defaultSettings = new DiscoverySettingsWsDiscovery();
            // OnStart runs before the listener is created, and OnStartBackgroundProcessing must
            // run before any use of ListenerEnabled or LedmProxyListenerEnabled, since their
            // setters call wsListener.
            this.OnStart();
            this.OnStartBackgroundProcessing();
        } // End Constructor

        
        /// <summary>
        /// Enable the WSDiscoveryListener when the Discovery Manager module starts
        /// </summary>
        protected void OnStartBackgroundProcessing()
        {
            wsListener = new WsDiscoveryListener(discovery, eventRouter);
            // Both flags start false, so on construction neither Start is called unless a subclass
            // or OnStart has already changed them.
            if(ListenerEnabled)
            {
                wsListener.Start();
            }
            if (LedmProxyListenerEnabled)
            {
                wsListener.StartLEDMProxy();
            }
        } // End OnStartBackgroundProcessing

        /// <summary>
        /// Disable the WSDiscoveryListener when the Discovery Manager module stops
        /// </summary>
        protected void OnStop()
        {
            wsListener.Stop();
            wsListener.StopLEDMProxy();
        } // End OnStop

        /// <summary>
        /// Gets or sets a value indicating whether WSDiscovery Listner is Enabled/Disabled
        /// </summary>
        public bool ListenerEnabled
        {
            get
            {
                return listenerEnabled;
            }
            set
            {
                // Only a real change calls Start or Stop, so setting the same value again, as
                // StartDiscovery does on each run, does not restart the listener.
                if(listenerEnabled != value)
                {
                    this.listenerEnabled = value;
                    if(listenerEnabled)
                    {
                        wsListener.Start();
                    }
                    else
                    {
                        // wsListener must already exist; setting this before
                        // OnStartBackgroundProcessing has run would throw a
                        // NullReferenceException.
                        wsListener.Stop();
                    }
                }
            }            
        } // End ListenerEnabled

        /// <summary>
        /// Gets or sets a value indicating whether LEDM Proxy Discovery is Enabled/Disabled
        /// </summary>
        public bool LedmProxyListenerEnabled
        {
            get
            {
                return this._ledmProxyListenerEnabled;
            }
            set
            {
                if (this._ledmProxyListenerEnabled != value)
                {
                    this._ledmProxyListenerEnabled = value;
                    if (this._ledmProxyListenerEnabled)
                    {
                        wsListener.StartLEDMProxy();
                    }
                    else
                    {
                        wsListener.StopLEDMProxy();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the state of the Listener.
        /// </summary>
        public ListenerState ListenerState
        {
            get
            {
                return wsListener.State;
            }
        } // End ListenerState

        /// <summary>
        /// Gets the name of the WSDiscovery listener.
        /// </summary>
        public string ListenerName
        {
            get
            {
                return wsListener.Name;
            }
        } // End ListenerName

        /// <summary>
        /// Gets the GUID for the WSDiscovery listener
        /// </summary>
        public Guid ListenerGuid
        {
            get
            {
                return listenerGuid;
            }
        } // End ListenerGuid

        /// <summary>
        /// Gets the Name of the Discovery Method Component
        /// </summary>
        public override string MethodName
        {
            get
            {
                return COMPONENT_NAME;
            }
        } // End MethodName

        /// <summary>
        /// Gets or sets the default discovery settings of the Discovery Method Component
        /// </summary>
        public override DiscoverySettings DefaultDiscoverySettings
        {
            get
            {
                return this.defaultSettings;
            }
            set
            {
                // A null value, or settings of another DiscoverySettings type, are both turned
                // down here.
                DiscoverySettingsWsDiscovery dswsd = value as DiscoverySettingsWsDiscovery;
                if (dswsd == null)
                {
                    throw new ArgumentException("DefaultDiscoverySettings - Default Settings Cannot be Null");
                }

                // The NetMfp values are static and shared, so the old ones are saved so that a
                // partial update can be undone.
                int oldTTL = NetMfp.Ttl;
                int oldReceiveTimeout = NetMfp.ReceiveTimeout;
                int oldNumberProbeTransmissions = NetMfp.NumberProbeTransmissions;
                int oldRetransmissionDelay = NetMfp.RetransmissionDelay;
                try
                {
                    // NetMfp will validate the settings and raise an exception for bad values
                    NetMfp.Ttl = dswsd.Ttl;
                    // Values are set one at a time; if a later one throws, the ones already set
                    // must be restored, which the catch below does.
                    NetMfp.ReceiveTimeout = dswsd.ReceiveTimeout;
                    NetMfp.NumberProbeTransmissions = dswsd.NumberProbeTransmissions;
                    NetMfp.RetransmissionDelay = dswsd.RetransmissionDelay;
                }
                catch (ArgumentException)
                {
                    // reset the NetMfp static config
                    NetMfp.Ttl = oldTTL;
                    NetMfp.ReceiveTimeout = oldReceiveTimeout;
                    NetMfp.NumberProbeTransmissions = oldNumberProbeTransmissions;
                    NetMfp.RetransmissionDelay = oldRetransmissionDelay;

                    // notify the caller of the invalid setting
                    throw;
                }
                
                this.defaultSettings = dswsd;
            }
        } // End DefaultDiscoverySettings

        /// <summary>
        /// <see cref="IDiscoveryMethod.NodesDiscovered"/>
        /// </summary>
        public override int NodesDiscovered { get { return this.nodesDiscovered; } }

        /// <summary>
        /// <see cref="IDiscoveryMethod.PercentComplete"/>
        /// </summary>
        public override int PercentComplete { get { return this.percentComplete; } }

        /// <summary>
        /// Performs Network Discovery using WSDiscovery protocol
        /// </summary>
        /// <param name="settings">Discovery Settings for running the WSDiscovery Method</param>
        /// <param name="credentials">Credentials for running the WSDiscovery Method</param>
        /// <returns>List of NetworkNode containing discovery results using WSDiscovery Method</returns>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - ENTRY");

            // try to grab it from the config file...if not there, create it
            try
            {
                // The saved setting wins over the current flag. A missing or non-boolean value
                // throws ConfigurationException, and the current flag is then written back as the
                // default.
                this.ListenerEnabled = this.GetConfigListenerEnabled("WSDiscovery.ListenerEnabled");
            }
            catch (ConfigurationException )
            {
                DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - Listener Enabled Config setting doesn't exist; calling SetConfigListenerEnabled() to add default setting.");
                this.SetConfigListenerEnabled("WSDiscovery.ListenerEnabled", this.listenerEnabled);
            }

            // try to grab it from the config file...if not there, create it
            try
            {
                this.LedmProxyListenerEnabled = this.GetConfigListenerEnabled("WSDiscovery.LedmProxyListenerEnabled");
            }
            catch (ConfigurationException )
            {
                DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - LedmProxyListenerEnabled Enabled Config setting doesn't exist; calling SetConfigListenerEnabled() to add default setting.");
                // This write can throw DiscoveryException, which ends StartDiscovery before any
                // probe is sent.
                this.SetConfigListenerEnabled("WSDiscovery.LedmProxyListenerEnabled", this._ledmProxyListenerEnabled);
            }

            DiscoverySettingsWsDiscovery wsDiscoverySettings = settings as DiscoverySettingsWsDiscovery;
            if (wsDiscoverySettings == null)
            {
                DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - settings must be WS-Discovery settings.");
                throw new DiscoveryException("settings must be WS-Discovery settings.");
            }
            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - TTL = " + wsDiscoverySettings.Ttl.ToString());
            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - Receive Timeout (ms) = " + wsDiscoverySettings.ReceiveTimeout.ToString());
            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - Number of Probe Transmissions = " + wsDiscoverySettings.NumberProbeTransmissions.ToString());
            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - Transmsission Delay (ms) = " + wsDiscoverySettings.RetransmissionDelay.ToString());

            // The settings passed in are used directly, not defaultSettings or the NetMfp statics.
            WsDiscovery wsDiscovery = new WsDiscovery(this.discovery, this, wsDiscoverySettings.Ttl, wsDiscoverySettings.ReceiveTimeout, wsDiscoverySettings.NumberProbeTransmissions, wsDiscoverySettings.RetransmissionDelay, wsDiscoverySettings.UseNetworkConnectedWSPort, wsDiscoverySettings.UsePCConnectedWSPort);
            NetworkNodeCollection nodesDiscovered = null;
            // Only one discovery runs at a time on this component; a second caller waits here for
            // the whole probe round.
            lock (syncRoot)
            {
                this.nodesDiscovered = 0;
                this.percentComplete = 0;
                // Running must be set before wsDiscovery.Start, because Start returns null at once
                // if the state is Stopped.
                this.SetDiscoveryState(MethodState.Running);

                DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - " + DateTime.Now.ToString() + " Start WsDiscovery Method.");
                nodesDiscovered = wsDiscovery.Start();
                DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - " + DateTime.Now.ToString() + " End WsDiscovery Method.");
                // A null result, from a stopped run or no replies, leaves the count at 0, but
                // percentComplete still goes to 100.
                if (nodesDiscovered != null && nodesDiscovered.Count > 0)
                {
                    this.nodesDiscovered = nodesDiscovered.Count;
                }
                this.percentComplete = 100;

                // Setting Stopped here is what ends each run; a run stopped from outside returns
                // null from WsDiscovery.
                this.SetDiscoveryState(MethodState.Stopped);
            }

            DiscoveryMethodWsDiscoveryComponent.Tracer.Debug("StartDiscovery - EXIT");

            return nodesDiscovered;
        } // End StartDiscovery

        /// <summary>
        /// Sets the number of network nodes discovered.
        /// </summary>
        /// <param name="nodesDiscovered">The number of network nodes discovered.</param>
        public void SetNodesDiscovered(int nodesDiscovered)
        {
            this.nodesDiscovered = nodesDiscovered;
        }

        /// <summary>
        /// Sets the percentage of the discovery method that has been completed
        /// </summary>
        /// <param name="percentComplete">The completed percentage of the discovery method.</param>
        public void SetPercentComplete(int percentComplete)
        {
            this.percentComplete = percentComplete;
        }

        /// <summary>
        /// Gets the specified config value from the config file and returns as boolean.
        /// </summary>
        /// <param name="key">The config value to retrieve.</param>
        /// <returns>Returns config value.</returns>
        private bool GetConfigListenerEnabled(string key)
        {
            // Any item that is not a ConfigurationItemString makes this cast throw
            // InvalidCastException, which the callers do not catch.
            ConfigurationItemString listenerEnabledItem = (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(key);
            bool enabled;

            if (listenerEnabledItem != null && listenerEnabledItem.StringValue != null)
            {
                try
                {
                    // Convert.ToBoolean accepts "True" or "False" in any case, with blanks around
                    // them; other text becomes a ConfigurationException, so the caller writes the
                    // default over it.
                    enabled = Convert.ToBoolean(listenerEnabledItem.StringValue);
                }
                catch (Exception)
                {
                    throw new ConfigurationException(
                        String.Format("GetConfigListenerEnabled() - {0} value expected from DiscoverySettings.config.xml are either true or false", key));
                }
            }
            else
            {
                throw new ConfigurationException(
                    String.Format("GetConfigListenerEnabled() - Could not retrieve {0}", key));
            }

            return enabled;
        }

        /// <summary>
        /// Sets the specified Config key with the specified listenerEnabled value.
        /// </summary>
        /// <param name="key">The config key to set.</param>
        /// <param name="listenerEnabled">The new value of the config key.</param>
        private void SetConfigListenerEnabled(string key, bool listenerEnabled)
        {
            // save the value to the config
            try
            {
                ConfigurationHelper c = ConfigurationHelper.Instance;
                ConfigurationItemString item = new ConfigurationItemString(key, null);
                // bool.ToString gives "True" or "False", which GetConfigListenerEnabled reads
                // back.
                item.StringValue = listenerEnabled.ToString();
                c.SetConfigurationItem(item);
            }
            catch (ConfigurationException cee)
            {
                throw new DiscoveryException(String.Format("SetConfigListenerEnabled() - Unable to Set {0}", key), cee);
            }
        } // End SetConfigListenerEnabled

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
                this.OnStop();

                if (this.wsListener != null)
                {
                    this.wsListener.Dispose();
                    this.wsListener = null;
                }
            }
        }
        #endregion
    } // End DiscoveryMethodWsDiscoveryComponent
}
