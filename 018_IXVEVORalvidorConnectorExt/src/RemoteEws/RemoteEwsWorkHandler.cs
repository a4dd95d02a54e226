/*
 * Handles StartRemoteEwsSession work by finding the requested device and publishing a
 * RemoteEwsEvent for it through the connector's event router. The device is first looked up in the
 * device cache through its addressing-verified lookup. Only if that lookup fails is a cache
 * resolution awaited and the lookup repeated. When no device is found after both tries, the work
 * ends with an info trace and nothing is published. The event carries the device, the shared work
 * executor, the host as a string, the CSRF setting from cloud proxy data and the cancellation
 * token. The session itself is not awaited here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class RemoteEwsWorkHandler : WorkHandler<RemoteEwsRequest, object>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("RemoteEwsWorkHandler", typeof(RemoteEwsWorkHandler));
        private readonly IDeviceCache deviceCache;
        private readonly IDeviceWorkExecutor deviceWorkExecutor;
        private readonly ICloudProxyData cloudProxyData;

        public RemoteEwsWorkHandler(IWorkResultResponder responder, IDeviceCache deviceCache, IDeviceWorkExecutor deviceWorkExecutor, ICloudProxyData cloudProxyData) : base(responder)
        {
            Guard.ArgumentNotNull(deviceWorkExecutor, "deviceWorkExecutor");
            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            Guard.ArgumentNotNull(deviceCache, "deviceCache");

            this.deviceWorkExecutor = deviceWorkExecutor;
            this.cloudProxyData = cloudProxyData;
            this.deviceCache = deviceCache;
        }

        public override WorkType WorkType
        {
            get { return WorkType.StartRemoteEwsSession; }
        }

        /// <summary>
        /// The null checks run before any lookup, and RemoteEwsHost must be set because the event
        /// needs its string form.
        /// </summary>
        protected override async Task HandleAsync(IDictionary<string, string> correlationData, RemoteEwsRequest request,
                                                  System.Threading.CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(correlationData, "correlationData");
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(cancelToken, "cancelToken");
            Guard.ArgumentNotNull(request.RemoteEwsHost, "RemoteEwsHost");

            Tracer.DebugMsg("RemoteEwsWorkHandler - Enter");

            var device = await GetDeviceAsync(request.DeviceId, cancelToken);
            
            // An unverified or unknown device ends the work normally and quietly: no exception and
            // no event.
            if (device == null)
            {
                Tracer.InfoMsg($"Could not verify device communication prior to establishing REWS connection deviceId={request.DeviceId}");
                return;
            }

            // RequireRemoteEWSCSRFProtection is read from cloud proxy data at this moment, so each
            // session gets the value current when it starts.
            var startWorkEvent = new RemoteEwsEvent(device, deviceWorkExecutor, request.RemoteEwsHost.ToString(), cloudProxyData.RequireRemoteEWSCSRFProtection, cancelToken);
            ConnectorContext.EventRouter.PublishEvent(startWorkEvent);
            Tracer.DebugMsg("RemoteEwsWorkHandler - Exit");
        }

        /// <summary>
        /// The lookup makes at most two cache reads with one resolution between them. The
        /// resolution runs only after a miss and can be cancelled through cancelToken.
        /// </summary>
        private async Task<DSDevice> GetDeviceAsync(long deviceId, System.Threading.CancellationToken cancelToken)
        {
            Tracer.InfoMsg($"Attempting to find device {deviceId} in the device cache without resolution");
            DSDevice result = GetDeviceFromCacheWithVerifiedAddressing(deviceId);

            if (result != null)
            {
                return result;
            }

            Tracer.InfoMsg($"Unable to find device {deviceId} in the device cache. Attempting a resolution...");
            await deviceCache.ResolveDeviceAsync(deviceId, cancelToken);
            Tracer.InfoMsg($"Attempting to find device {deviceId} after resolution in the device cache");
            return GetDeviceFromCacheWithVerifiedAddressing(deviceId);
        }

        private DSDevice GetDeviceFromCacheWithVerifiedAddressing(long deviceId)
        {
            var device = deviceCache.GetAddressingVerifiedDevice(deviceId);

            if (device != null)
            {
                Tracer.InfoMsg($"found device {deviceId} in the device cache");
                // Each hit is wrapped in a new DSDevice built from the cached entry, so every call
                // returns a distinct instance.
                return new DSDevice(device);
            }

            return null;
        }
    }
}
