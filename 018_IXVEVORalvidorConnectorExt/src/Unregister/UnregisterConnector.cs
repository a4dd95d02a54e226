using System.Threading;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Unregister
{
    /// <summary>
    /// The class that supports deleting all registration information on this connector
    /// </summary>
    public class UnregisterConnector : IUnregisterConnector
    {
        private readonly ICloudProxyData cloudProxyData;
        private readonly IDeviceCache deviceCache;
        private readonly IDeviceDS deviceDS;
        private readonly IDeviceListDeviceDS deviceList;
        private readonly ICredentialsDS credentialsDS;
        private readonly IScheduledDiscoveryDS scheduledDiscovery;
        private readonly ISdaHolderDs sdaHolderDs;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnregisterConnector"/> class.
        /// </summary>
        /// <param name="cloudProxyData">A ICloudProxyData object</param>
        /// <param name="deviceCache">A IDeviceCache object</param>
        /// <param name="deviceDS">A IDeviceDS object</param>
        /// <param name="deviceList">A IDeviceListDeviceDS object</param>
        /// <param name="credentialsDS">A ICredentialsDS object</param>
        /// <param name="scheduledDiscovery">A IScheduledDiscoveryDS object</param>
        /// <param name="sdaHolderDs">A ISdaHolderDs object</param>
        public UnregisterConnector(ICloudProxyData cloudProxyData, IDeviceCache deviceCache, IDeviceDS deviceDS, IDeviceListDeviceDS deviceList,
            ICredentialsDS credentialsDS, IScheduledDiscoveryDS scheduledDiscovery, ISdaHolderDs sdaHolderDs)
        {
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            this.cloudProxyData = cloudProxyData;
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            this.deviceCache = deviceCache;
            Guard.ArgumentNotNull(deviceDS, "deviceDS");
            this.deviceDS = deviceDS;
            Guard.ArgumentNotNull(deviceList, "deviceList");
            this.deviceList = deviceList;
            Guard.ArgumentNotNull(credentialsDS, "credentialsDS");
            this.credentialsDS = credentialsDS;
            Guard.ArgumentNotNull(scheduledDiscovery, "scheduledDiscovery");
            this.scheduledDiscovery = scheduledDiscovery;
            Guard.ArgumentNotNull(sdaHolderDs, "sdaHolderDs");
            this.sdaHolderDs = sdaHolderDs;
        }

        /// <summary>
        /// Force a connector to unregister by timing out its registration twice to make sure it's really unregistered 
        /// and clearing its customer prefs
        /// </summary>
        public void ForceConnectorUnregistration()
        {
            // Registration is blocked for the whole sequence so nothing can re-register between
            // the two timeouts.
            cloudProxyData.OkToRegister = false;

            // The first pass runs silently; only the final trace below is written.
            TimeoutConnectorRegistration(false);

            // Customer preferences and the connector GUID are cleared after the first timeout, so
            // the second pass runs with no identity left.
            cloudProxyData.ClearCustomerPreferences();
            cloudProxyData.ClearConnectorGuid();

            // A short pause before the second timeout, which clears anything written since the
            // first pass.
            Thread.Sleep(300);

            TimeoutConnectorRegistration(false);

            // Registration is allowed again only after both passes and the clearing have finished.
            cloudProxyData.OkToRegister = true;

            Tracer.InfoMsg("ForceUnregistration");
        }

        /// <summary>
        /// Timeout connector registration by setting the registration key to null so we won't try to poll.  Drop the collection
        /// of each of the databases and clear the device cache.
        /// </summary>
        /// <param name="traceMessage">Whether to send expected trace message or not.</param>
        public void TimeoutConnectorRegistration(bool traceMessage)
        {
            // The proxy is unregistered before the key is cleared and the stores are dropped.
            cloudProxyData.UnregisterProxy();

            // With a null key the connector will not try to poll.
            cloudProxyData.RegistrationKey = null;

            // Every persisted store is dropped, then the in-memory cache is cleared so no cached
            // device outlives its stored record.
            deviceDS.DropCollection();
            deviceList.DropCollection();
            credentialsDS.DropCollection();
            scheduledDiscovery.DropCollection();
            sdaHolderDs.DropCollection();

            deviceCache.ClearDeviceCache();

            if (traceMessage)
            {
                Tracer.InfoMsg("TimeoutUnregistration");
            }
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(UnregisterConnector));
    }
}
