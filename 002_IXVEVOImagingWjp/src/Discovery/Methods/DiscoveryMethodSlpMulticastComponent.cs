/////////////////////////////////////////////////////////////
// DiscoveryMethodSlpMulticastComponent.cs
//
// Representation of SlpMulticast discovery method that can be accessed from within WPP
//
/////////////////////////////////////////////////////////////
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    /// <summary>
    /// SLP Multicast discovery method object. Includes optional listener capabilities to get unsolicited advertisements of
    /// SLP enabled services.
    /// </summary>
    public class DiscoveryMethodSlpMulticastComponent : AbstractDiscoveryMethod, IListenerDiscovery, IDiscoveryMethodPlus, IDiscoveryMethod, IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of SLP Multicast discovery method.
        /// </summary>
        public static string COMPONENT_NAME = "SLP Multicast";

        #endregion

        #region Private Member Data

        //private fields
        private object syncRoot = new object();

        /// <summary>
        /// Shared by every instance and used only to write debug and warning traces from this
        /// class.
        /// </summary>
        private static ITracer Tracer =
            InstrumentationFactory.CreateTracer(typeof(DiscoveryMethodSlpMulticastComponent));

        // =====  Default Settings begin =====
        DiscoverySettingsSlpMulticast defaultSettings; // Default Settings of Discovery

        /// <summary>
        /// An SNMP v1 read credential with community "public". It is placed at the head of the
        /// local credential lists that StartDiscovery and GetConfigDefaultSettings build.
        /// </summary>
        SnmpV1GetCredential defaultCredential = new SnmpV1GetCredential("public");
        /// <summary>
        /// Goes into the default settings objects only. StartDiscovery passes the caller's settings
        /// Ttl to SlpMulticastDiscovery, which sets it as the socket's MulticastTimeToLive.
        /// </summary>
        int defaultTtl = 4;
        /// <summary>
        /// Milliseconds. SlpMulticastDiscovery uses it both as the socket receive timeout and as
        /// the total time to keep reading replies, and throws DiscoveryException for zero or less.
        /// It is overwritten from SLPMulticast.DefaultTimeout and written back by
        /// SetConfigDefaultSettings.
        /// </summary>
        int defaultTimeout = 10000;
        /// <summary>
        /// Socket receive buffer size in bytes. The listener gets this value in the constructor,
        /// before any config is read, and each discovery run gets the current value.
        /// SlpMulticastDiscovery replaces anything below 128 with 1024000.
        /// </summary>
        int defaultReceiveBuffer = 1024000;

        /// <summary>
        /// Guid assigned to individual instances of the listener.
        /// </summary>
        Guid listenerGuid = new Guid("d34b01bf-7b2d-4bbd-8542-ef113664395a");
        // =====  Default Settings end   =====

        // ===== Listener Thread stuff begin =====
        bool listenerEnabled;
        /// <summary>
        /// Thread wrapper around slpListener. ListenerEnabled, StartListener and StopListener start
        /// and stop it, and Dispose shuts it down through OnStop.
        /// </summary>
        ListenerThread listenerThread;
        SlpMulticastListener slpListener;
        
        // ===== Listener Thread stuff end =====

        int retries = 1;

        /// <summary>
        /// Both counters are written by SlpMulticastDiscovery through SetNodesDiscovered and
        /// SetPercentComplete during a run. StartDiscovery resets them to 0 under syncRoot at the
        /// start of each run.
        /// </summary>
        int nodesDiscovered = 0;
        int percentComplete = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of the SlpMulticastDiscovery method with the listener off.
        /// </summary>
        public DiscoveryMethodSlpMulticastComponent(IDiscoveryManagerPlus discoveryManagerPlus
            , IEventRouter iEventRouter) : base(discoveryManagerPlus, iEventRouter)
        {
            // SLP Listener and thread
            slpListener = new SlpMulticastListener(defaultReceiveBuffer, eventRouter);
            // Listener and thread must exist before OnStartBackgroundProcessing, because that
            // method starts the thread when listenerEnabled is set.
            listenerThread = new ListenerThread(slpListener);

            OnStart();
            // listenerEnabled is still false here because config is not read until StartDiscovery.
            // The thread therefore starts later, when StartDiscovery reads
            // SLPMulticast.ListenerEnabled as true or a caller sets ListenerEnabled.
            OnStartBackgroundProcessing();
        }

        // Base started - time to start up background I/O
        protected void OnStartBackgroundProcessing()
        {
            // start the listener thread only when the listener is enabled
            if (listenerEnabled)
            {
                listenerThread.Start();
            }
        }

        /// <summary>
        /// Called from Dispose(true) before slpListener is disposed, so the thread is shut down
        /// ahead of the listener it wraps.
        /// </summary>
        protected void OnStop()
        {
            // stop listener
            listenerThread.Shutdown();
        }

        #endregion

        #region IDiscoveryMethod Members

        /// <summary>
        /// Gets the name of the SlpMulticast method object.
        /// </summary>
        public override string MethodName
        {
            get { return COMPONENT_NAME; }
        }

        /// <summary>
        /// Gets and sets the default settings of the SlpMulticast method object.
        /// </summary>
        public override DiscoverySettings DefaultDiscoverySettings
        {
            get
            {
                return defaultSettings;
            }
            // SetConfigDefaultSettings runs first and throws DiscoveryException for anything that
            // is not SLP Multicast settings, so the cast below only runs on the right type. It
            // persists timeout, retries and receive buffer from this object's fields, not from
            // value.
            set
            {
                SetConfigDefaultSettings(value);
                defaultSettings = (DiscoverySettingsSlpMulticast)value;
            }
        }


        public bool ListenerEnabled
        {
            get
            {
                return listenerEnabled;
            }
            // Acts on every assignment, even when the value is unchanged: true starts the listener
            // thread and false stops it. StartDiscovery assigns this from config on every run.
            set
            {
                listenerEnabled = value;
                if (listenerEnabled)
                {
                    listenerThread.Start();
                }
                else
                {
                    listenerThread.Stop();
                }
            }
        }

        public ListenerState ListenerState
        {
            get { return slpListener.State; }
        }

        public string ListenerName
        {
            get
            {
                return slpListener.Name;
            }
        }

        /// <summary>
        /// Returns the same fixed Guid for every instance.
        /// </summary>
        public Guid ListenerGuid
        {
            get
            {
                return listenerGuid;
            }
        }


        /// <summary>
        /// Gets the number of nodes discovered using the SlpMulticast method.
        /// </summary>
        public override int NodesDiscovered
        {
            get
            {
                return nodesDiscovered;
            }
        }

        /// <summary>
        /// Gets the percent complete of the SlpMulticast method.
        /// </summary>
        public override int PercentComplete
        {
            get
            {
                return percentComplete;
            }
        }

      

        /// <summary>
        /// Executes the SlpMulticast discovery method.  Utilizes the default Discovery settings unless overridden by the settings argument.
        /// Uses the credentials provided in the credentials argument.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        public override NetworkNodeCollection StartDiscovery(DiscoverySettings settings, CredentialList credentials)
        {
            Tracer.Debug("StartDiscovery - ENTRY");
            // fill out missing info in our discovery settings
            defaultSettings = (DiscoverySettingsSlpMulticast)GetConfigDefaultSettings();

            // if no config file found, create config file with default settings
            if (defaultSettings == null)
            {
                CredentialList credList = new CredentialList();
                credList.AddToHead(defaultCredential);

                // Missing-config branch. It persists timeout, retries and buffer from the current
                // fields, which may already hold values read before the missing key was reached.
                defaultSettings = new DiscoverySettingsSlpMulticast(null, defaultTtl);
                SetConfigDefaultSettings(defaultSettings);
            }

            try
            {
                // GetConfigListenerEnabled throws ConfigurationException for a missing or
                // non-boolean entry. The handler then writes the current listenerEnabled value so
                // later runs find the key. Assigning the property also starts or stops the
                // listener thread.
                ListenerEnabled = GetConfigListenerEnabled();
            }
            catch (ConfigurationException ce)
            {
                Tracer.Debug("StartDiscovery - Listener Enabled Config setting doesn't exist; calling SetConfigListenerEnabled() to add default setting.");
                SetConfigListenerEnabled(listenerEnabled);
            }

            // The type check comes after config has been read and written and the listener state
            // applied, so a wrong settings type still leaves those effects in place.
            DiscoverySettingsSlpMulticast slpMulticastSettings = settings as DiscoverySettingsSlpMulticast;

            if (slpMulticastSettings == null)
            {
                //Settings specified was not a Slp Multicast settings object.
                Tracer.Debug("StartDiscovery - settings must be SLP Multicast settings.");
                throw new DiscoveryException("settings must be SLP Multicast settings.");
            }

            Tracer.Debug("StartDiscovery - TTL = " + slpMulticastSettings.Ttl.ToString());
            Tracer.Debug("StartDiscovery - Default Timeout = " + defaultTimeout.ToString());
            Tracer.Debug("StartDiscovery - Default Retries = " + retries.ToString());

            // Example: with retries 1 and timeout 10000, Start makes two passes over its request
            // list. Each send reads replies for up to about 10 seconds, and percent complete is
            // reported as 50 after the first pass and 100 after the second.
            SlpMulticastDiscovery discovery = new SlpMulticastDiscovery(slpMulticastSettings.Ttl, defaultTimeout, retries
                , defaultReceiveBuffer, this);

            NetworkNodeCollection foundNodes = null;
            //start actual discovery
            lock (syncRoot)
            {
                // The lock makes concurrent StartDiscovery calls on this instance run one after
                // another, and each run starts its counters from zero.
                nodesDiscovered = 0;
                percentComplete = 0;
                // State must be Running before Start. SlpMulticastDiscovery checks DiscoveryState
                // throughout and returns null as soon as it reads Stopped.
                SetDiscoveryState(MethodState.Running);

                // call discovery mechanism
                Tracer.Debug("StartDiscovery - " + DateTime.Now.ToString() + " Start SlpMulticastDiscovery Method.");
                // Returns null when no device replied or when the state became Stopped during the
                // run. Otherwise it holds one node per distinct IPv4 address.
                foundNodes = discovery.Start();
                Tracer.Debug("StartDiscovery - " + DateTime.Now.ToString() + " End SlpMulticastDiscovery Method.");
                // Set after Start returns, so every DiscoveryStopped check made during this run
                // saw Running unless another caller changed the state.
                SetDiscoveryState(MethodState.Stopped);
            }

            Tracer.Debug("StartDiscovery - EXIT");

            return foundNodes;
        }
        #endregion

        #region superceding IDiscoveryMethodPlus

        /// <summary>
        /// Called back by SlpMulticastDiscovery with the count of distinct IPv4 addresses seen so
        /// far. The write is not guarded by syncRoot.
        /// </summary>
        public void SetNodesDiscovered(int nodesDiscovered)
        {
            this.nodesDiscovered = nodesDiscovered;
        }

        /// <summary>
        /// Receives whole percentages from 0 to 100, computed from the number of completed passes
        /// divided by retries plus one.
        /// </summary>
        public void SetPercentComplete(int percentComplete)
        {
            this.percentComplete = percentComplete;
        }
        #endregion

        #region superceding IListenerDiscovery Members

        /// <summary>
        /// Starts and stops the thread without touching listenerEnabled, so the next StartDiscovery
        /// reapplies whatever value config holds.
        /// </summary>
        void StartListener()
        {
            listenerThread.Start();
        }

        void StopListener()
        {
            listenerThread.Stop();
        }
        #endregion

        #region config files
        // Helper to get default discovery settings for SlpMulticast from the config file
        DiscoverySettingsSlpMulticast GetConfigDefaultSettings()
        {
            //set default value in case useDefaultCredential is not found
            CredentialList credList = new CredentialList();
            credList.AddToHead(defaultCredential);

            // Built with null credentials and defaultTtl. The values read below go into this
            // object's fields, not into these settings.
            DiscoverySettingsSlpMulticast outSettings = new DiscoverySettingsSlpMulticast(null, defaultTtl);

            try
            {
                ConfigurationHelper confHelper = ConfigurationHelper.Instance;
                ConfigurationItemString timeoutConfig =
                    (ConfigurationItemString)confHelper.GetConfigurationItem(@"SLPMulticast.DefaultTimeout");
                // Keys are checked in the order timeout, retries, receive buffer, listener
                // enabled. The first missing key returns null and leaves the fields read before it
                // updated.
                if (timeoutConfig != null && timeoutConfig.StringValue != null)
                {
                    // A non-numeric value makes Convert.ToInt32 throw a FormatException, which the
                    // ConfigurationException handler below does not catch, so it reaches the
                    // caller.
                    defaultTimeout = Convert.ToInt32(timeoutConfig.StringValue);
                }
                else
                {
                    Tracer.Debug("GetConfigDefaultSettings() - DefaultTimeout not found in config file: " +
                        COMPONENT_NAME + ".config.xml");
                    return null;
                }

                ConfigurationItemString retriesConfig =
                    (ConfigurationItemString)confHelper.GetConfigurationItem(@"SLPMulticast.Retries");
                if (retriesConfig != null && retriesConfig.StringValue != null)
                {
                    retries = Convert.ToInt32(retriesConfig.StringValue);
                }
                else
                {
                    Tracer.Debug("GetConfigDefaultSettings() - Retries not found in config file: " +
                        COMPONENT_NAME + ".config.xml");
                    return null;
                }

                ConfigurationItemString receiveBufferConfig =
                    (ConfigurationItemString)confHelper.GetConfigurationItem(@"SLPMulticast.ReceiveBuffer");
                if (receiveBufferConfig != null && receiveBufferConfig.StringValue != null)
                {
                    defaultReceiveBuffer = Convert.ToInt32(receiveBufferConfig.StringValue);
                }
                else
                {
                    Tracer.Debug("GetConfigDefaultSettings() - ReceiveBuffer not found in config file: " +
                        COMPONENT_NAME + ".config.xml");
                    return null;
                }

                ConfigurationItemString listenerEnabledConfig =
                    (ConfigurationItemString)confHelper.GetConfigurationItem(@"SLPMulticast.ListenerEnabled");
                if (listenerEnabledConfig != null && listenerEnabledConfig.StringValue != null)
                {
                    try
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any letter case, which
                        // matches the "True"/"False" text that SetConfigListenerEnabled writes
                        // with bool.ToString.
                        listenerEnabled = Convert.ToBoolean(listenerEnabledConfig.StringValue);
                    }
                    catch (Exception)
                    {
                        // Caught by the outer handler, which logs it and returns outSettings
                        // rather than null. StartDiscovery therefore skips rewriting the defaults
                        // in that case.
                        throw new ConfigurationException(
                            "GetConfigDefaultSettings() - SLPMulticast.ListenerEnabled value expected from DiscoverySettings.config.xml are either true or false");
                    }
                }
                else
                {
                    Tracer.Debug("GetConfigDefaultSettings() - ListenerEnabled not found in config file: " +
                        COMPONENT_NAME + ".config.xml");
                    return null;
                }

                return outSettings;
            }
            catch (ConfigurationException ce)
            {
                Tracer.Warning("GetConfigDefaultSettings() - ConfigurationException caught", ce);
            }
            // Reached only after a ConfigurationException. It returns the same default-built
            // settings as a complete read would.
            return outSettings;
        }

        void SetConfigDefaultSettings(DiscoverySettings settings)
        {
            // Only the type of settings is checked. Its contents are never written to config.
            DiscoverySettingsSlpMulticast inSettings = settings as DiscoverySettingsSlpMulticast;
            if (inSettings == null)
            {
                throw new DiscoveryException(
                    "SetConfigDefaultSettings() - Not valid DiscoverySettingsSlpMulticast type.");
            }
            try
            {
                ConfigurationHelper confHelper = ConfigurationHelper.Instance;

                ConfigurationItemString timeoutConfig = new ConfigurationItemString(@"SLPMulticast.DefaultTimeout", null);
                timeoutConfig.StringValue = defaultTimeout.ToString();

                ConfigurationItemString retriesConfig = new ConfigurationItemString(@"SLPMulticast.Retries", null);
                retriesConfig.StringValue = retries.ToString();

                ConfigurationItemString receiveBufferConfig = new ConfigurationItemString(@"SLPMulticast.ReceiveBuffer", null);
                receiveBufferConfig.StringValue = defaultReceiveBuffer.ToString();

                // Writes these three items only. ListenerEnabled is written separately by
                // SetConfigListenerEnabled.
                confHelper.SetConfigurationItem(retriesConfig);
                confHelper.SetConfigurationItem(timeoutConfig);
                confHelper.SetConfigurationItem(receiveBufferConfig);
            }
            catch (ConfigurationException ce)
            {
                // Wrapped so callers of the settings setter and of StartDiscovery see a
                // DiscoveryException with the configuration error as its inner exception.
                throw new DiscoveryException("SetConfigDefaultSettings() - Unable to Set Default Settings.", ce);
            }
        }

        /// <summary>
        /// Unlike GetConfigDefaultSettings, this throws ConfigurationException for a missing value
        /// as well as an invalid one. StartDiscovery relies on that to write the key when it is
        /// absent.
        /// </summary>
        bool GetConfigListenerEnabled()
        {
            ConfigurationItemString listenerEnabledConfig =
                (ConfigurationItemString)ConfigurationHelper.Instance.GetConfigurationItem(@"SLPMulticast.ListenerEnabled");

            bool outEnabled;
            if (listenerEnabledConfig != null && listenerEnabledConfig.StringValue != null)
            {
                try
                {
                    outEnabled = Convert.ToBoolean(listenerEnabledConfig.StringValue);
                }
                catch (Exception)
                {
                    throw new ConfigurationException(
                        "GetConfigListenerEnabled() - SLPMulticast.ListenerEnabled value expected from DiscoverySettings.config.xml are either true or false");
                }
            }
            else
            {
                throw new ConfigurationException(
                    "GetConfigListenerEnabled() - Could not retrieve listener enabled.");
            }
            return outEnabled;
        }

        void SetConfigListenerEnabled(bool listenerEnabled)
        {
            try
            {
                ConfigurationHelper confHelper = ConfigurationHelper.Instance;

                ConfigurationItemString configString =
                    new ConfigurationItemString(@"SLPMulticast.ListenerEnabled", null);
                configString.StringValue = listenerEnabled.ToString();

                // Stores the value under the same key that GetConfigListenerEnabled and
                // GetConfigDefaultSettings read back.
                confHelper.SetConfigurationItem(configString);
            }
            catch (ConfigurationException ce)
            {
                // Same wrapping as SetConfigDefaultSettings. Because StartDiscovery calls this
                // from inside a catch block, a failure here ends the run with a
                // DiscoveryException.
                throw new DiscoveryException("SetConfigListenerEnabled() - Unable to Set ListenerEnabled.", ce);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Standard implementation of the IDisposable pattern as part of the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        protected virtual void Dispose(bool disposing)
        {
            if
            (disposing)
            {
                // Stops the listener thread before the listener itself is released.
                OnStop();

                // Dispose of managed resources (storage, sockets, etc.)
                if (slpListener != null)
                {
                    slpListener.Dispose();
                    // Clearing the field makes a second Dispose skip disposing the listener again.
                    slpListener = null;
                }
            }
        }
        #endregion
    }
}
