/*
 * Handles cloud-cache save work items. A non-null request with FlushAndReplaceIsRequested set
 * makes the device cache publish its update event, and any other request does nothing. The work
 * finishes synchronously, so the returned task is already complete.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class DeviceCacheWorkHandler : WorkHandler<DeviceCacheRequest, object>
    {
        private readonly IDeviceCache cache;

        public DeviceCacheWorkHandler(IWorkResultResponder responder, IDeviceCache cache)
            : base(responder)
        {
            this.cache = cache;
        }

        public override WorkType WorkType => WorkType.SaveCloudCache;

        protected override Task HandleAsync(IDictionary<string, string> correlationData, DeviceCacheRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));

            if (request.FlushAndReplaceIsRequested)
            {
                this.cache.PublishUpdateDeviceCacheEvent();
            }

            // Nothing is awaited, so an already completed task is returned.
            return Task.FromResult(0);
        }
    }
}
