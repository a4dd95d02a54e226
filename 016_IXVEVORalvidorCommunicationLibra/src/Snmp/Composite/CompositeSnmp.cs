/*
 * Public entry point for SNMP gets and table walks. It checks the device and the request list,
 * then forwards every call unchanged to an inner ICompositeSnmp. The public constructor builds a
 * CompositeSnmpClient whose defaults come from Settings.Default through SettingsWrapper and
 * SnmpConfiguration; the internal one accepts any implementation. Credentials are not checked
 * here, and timeout and retry ranges are left to the inner client.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite
{
    public class CompositeSnmp : ICompositeSnmp
    {
        readonly ICompositeSnmp snmpClient;
        public CompositeSnmp()
        {
            var settingsWrapper = new SettingsWrapper(Settings.Default);
            snmpClient = new CompositeSnmpClient(new SnmpConfiguration(settingsWrapper));
        }
        /// <summary>
        /// Accepts a substitute client; a null one is rejected at construction.
        /// </summary>
        internal CompositeSnmp(ICompositeSnmp snmpClient)
        {
            Guard.ArgumentNotNull(snmpClient, "snmpClient");
            this.snmpClient = snmpClient;
        }
        /// <summary>
        /// Without timeout or retry arguments, the inner client picks its configured defaults.
        /// </summary>
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests)
        {
            Guard.ArgumentNotNull(device, "device");
            // Guard rejects a null or empty request list before any network work starts.
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            return await snmpClient.GetVariableBindingValuesAsync(device, credentials, snmpGetRequests);
        }
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            return await snmpClient.GetVariableBindingValuesAsync(device, credentials, snmpGetRequests, timeout);
        }

        /// <summary>
        /// timeout and retryCount pass through as given; CompositeSnmpClient is where their ranges
        /// are enforced.
        /// </summary>
        public async Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpGetRequest> snmpGetRequests, 
            int timeout, 
            int retryCount)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(snmpGetRequests, "snmpGetRequests");
            return await snmpClient.GetVariableBindingValuesAsync(device, credentials, snmpGetRequests, timeout, retryCount);
        }

        public async Task<IEnumerable<SnmpTableGetResponse>> GetTableValuesAsync(
            DeviceAddress device, 
            SnmpCredentials credentials, 
            IEnumerable<SnmpTableGetRequest> requests, 
            int timeout, 
            int maximumRetries)
        {
            Guard.ArgumentNotNull(device, "device");
            Guard.ArgumentListNotNullOrEmpty(requests, "requests");
            return await snmpClient.GetTableValuesAsync(device, credentials, requests, timeout, maximumRetries);
        }
    }
}
