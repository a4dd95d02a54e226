/*
 * Handles credential sync work items in two directions. A Get request merges the credentials
 * store's jam credentials with the device store's cloud credentials and posts them back with the
 * connector id. Any other sync type writes the supplied credentials and posts no result. Both
 * paths run synchronously and return an already-finished task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Credentials
{
    public class CredentialsSyncWorkHandler : WorkHandler<CredentialsSyncRequest, CredentialsSyncResponse>
    {
        private readonly ICredentialStore credentialsStore;
        private readonly IDeviceDS deviceStore;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("CredentialsSyncWorkHandler", typeof(CredentialsSyncWorkHandler));
        public CredentialsSyncWorkHandler(IWorkResultResponder responder, ICredentialStore credentialsStore, IDeviceDS deviceStore) : base(responder)
        {
            this.credentialsStore = credentialsStore;
            this.deviceStore = deviceStore;
        }

        public override WorkType WorkType => WorkType.CredentialsSync;

        protected override Task HandleAsync(IDictionary<string, string> correlationData, CredentialsSyncRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));

            if (request.SyncRequest == SyncType.Get)
            {
                var response = new CredentialsSyncResponse
                {
                    ConnectorId = request.ConnectorId,
                    Credentials = GetJamCredentials()
                };
                Tracer.DebugMsg("et=CSWH, Type=Get, result=JamCredentialsRetrieved");
                PostResult(correlationData, response);
            }
            else
            {
                SetJamCredentials(request.Credentials);
            }
            return Task.FromResult(0);
        }

        private Dictionary<long, DeviceCredentials> GetJamCredentials()
        {
            // Jam entries win when keys clash. With jam ids {5} and cloud ids {5, 7}, the result
            // holds jam's 5 and cloud's 7. A null from either source is treated as empty.
            Dictionary<long, DeviceCredentials> jamCredentials = credentialsStore.GetJamCredentials() ?? new Dictionary<long, DeviceCredentials>();
            Dictionary<long, DeviceCredentials> cloudCredentials = deviceStore.RetrieveDevicesWithCloudCredentials() ?? new Dictionary<long, DeviceCredentials>();
            foreach (var c in cloudCredentials)
            {
                if (!jamCredentials.ContainsKey(c.Key))
                {
                    jamCredentials.Add(c.Key, c.Value);
                }
            }
            return jamCredentials;
        }

        private void SetJamCredentials(Dictionary<long, DeviceCredentials> credentialsToSet)
        {
            foreach (KeyValuePair<long, DeviceCredentials> set in credentialsToSet)
            {
                // The global key goes through the credentials store with the GlobalCloud type;
                // every other key is looked up as a cloud device id.
                if (set.Key == DSDevice.DeviceDocIdGlobal)
                {
                    credentialsStore.StoreCredentials(DSDevice.DeviceDocIdGlobal, set.Value, DSCredentialsType.GlobalCloud);
                    continue;
                }
                var device = deviceStore.GetDeviceByCloudId(set.Key);
                // Keys with no matching device are skipped without a trace. A match gets the set
                // assigned straight onto its record, bypassing the credentials store and its
                // encryption.
                if (device != null)
                {
                    device.CloudCredentials = set.Value;
                    // Prevent a sync back to setting the credential with a different type
                    device.DisableCloudCredentialSync = true;
                    deviceStore.UpsertDevice(device, false, false, true);
                }
            }
            Tracer.DebugMsg("et=CSWH, Type=Set, result=JamCredentialsSet");
        }
    }
}
