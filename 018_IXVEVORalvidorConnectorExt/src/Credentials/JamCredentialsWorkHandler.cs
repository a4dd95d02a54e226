/*
 * Applies a credential update or delete received as work, then posts a response in every case. The
 * response echoes the action, credential kind, global flag and sync flag, together with a success
 * flag. Global requests go straight to the credentials store under the global document id with the
 * Cloud type. Device requests are resolved by cloud id and handed, whole, to the device cache. The
 * device id comes from the correlation data, not from the request.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Credentials
{
    public class JamCredentialsWorkHandler : WorkHandler<DeviceCredentialsRequest, object>
    {
        private readonly ICredentialStore credentialsStore;
        private readonly IDeviceCache deviceCache;
        private readonly IDeviceDS deviceDS;
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("JamCredentialsWorkHandler", typeof(JamCredentialsWorkHandler));

        public JamCredentialsWorkHandler(IWorkResultResponder responder, ICredentialStore credentialsStore, IDeviceCache deviceCache, IDeviceDS deviceDS) : base(responder)
        {
            this.credentialsStore = credentialsStore;
            this.deviceCache = deviceCache;
            this.deviceDS = deviceDS;

        }

        public override WorkType WorkType => WorkType.CredentialUpdate;

        protected override Task HandleAsync(IDictionary<string, string> correlationData, DeviceCredentialsRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(correlationData, nameof(correlationData));

            // Parsed even for global requests, so correlationData must hold a numeric DeviceId. A
            // missing key throws KeyNotFoundException and a non-numeric value throws
            // FormatException.
            int deviceId = int.Parse(correlationData["DeviceId"], CultureInfo.InvariantCulture);
            string debugId = request.GlobalCredential ? "Global" : deviceId.ToString(CultureInfo.InvariantCulture);
            Tracer.DebugMsg($"et=JCWH, Action={request.Action} DeviceId={debugId}");

            // Starts as failed. Any action other than the three handled leaves it false, but the
            // response is still posted.
            var response = new DeviceCredentialsResponse
            {
                Action = request.Action,
                ActionSuccessful = false,
                CredType = request.CredType,
                IsGlobal = request.GlobalCredential,
                IsCredentialSync = request.IsCredentialSync
            };

            switch (request.Action)
            {
                case DeviceCredentialsAction.Update:
                case DeviceCredentialsAction.UpdateLocal:
                    {
                        if (request.GlobalCredential)
                        {
                            // With the global id, the Cloud-typed set is encrypted and written to
                            // the credentials data source.
                            response.ActionSuccessful = credentialsStore.StoreCredentials(DSDevice.DeviceDocIdGlobal, request.Credentials, DSCredentialsType.Cloud);
                            Tracer.DebugMsg("et=JCWH, DeviceId=Global, result=JamGlobalCredentialUpdated");
                        }
                        else
                        {
                            response.ActionSuccessful = UpdateJamDeviceCredentials(request, deviceId);
                            Tracer.DebugMsg($"et=JCWH, DeviceId={deviceId}, result=JamGlobalCredentialUpdated");
                        }
                        break;
                    }

                case DeviceCredentialsAction.Delete:
                    {
                        if (request.GlobalCredential)
                        {
                            // For the global id, this delete writes request.Credentials through
                            // the store's global branch.
                            response.ActionSuccessful = credentialsStore.DeleteCredentials(DSDevice.DeviceDocIdGlobal, DSCredentialsType.Cloud, request);
                            Tracer.DebugMsg("et=JCWH, DeviceId=Global, result=JamGlobalCredentialDeleted");
                        }
                        else
                        {
                            // Device-level deletes take the same cache path as updates, and the
                            // cache receives the full request, action included.
                            response.ActionSuccessful = UpdateJamDeviceCredentials(request, deviceId);
                            Tracer.DebugMsg($"et=JCWH, DeviceId={deviceId}, result=JamGlobalCredentialDeleted");
                        }
                        break;
                    }
            }

            PostResult(correlationData, response);
            return Task.FromResult(0);
        }

        private bool UpdateJamDeviceCredentials(DeviceCredentialsRequest request, int deviceId)
        {
            // Two checks run before the cache is called: a device must exist for the cloud id, and
            // its identity's DeviceId must equal that id. Either failure logs a warning and
            // returns false.
            DSDevice dsDevice = deviceDS.GetDeviceByCloudId(deviceId);
            if (dsDevice == null)
            {
                Tracer.WarningMsg($"et=JCWH, DeviceId={deviceId}, result=NoDeviceFound");
                return false;
            }

            if (dsDevice.DeviceIdentity.DeviceId != deviceId)
            {
                Tracer.WarningMsg($"et=JCWH, DeviceId={deviceId}, result=DeviceMismatch");
                return false;
            }
            
            return deviceCache.UpdateDevice(request, dsDevice);
        }
    }
}
