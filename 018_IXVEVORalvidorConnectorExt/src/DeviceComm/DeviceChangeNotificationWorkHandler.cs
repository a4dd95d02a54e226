/*
 * Applies a batch of changed devices to the device cache, then sends one device change event. For
 * each entry it looks up the stored device by id, fills in any credentials the entry lacks, and
 * writes the entry into the cache. If the entry is flagged for notification, its addressing,
 * identity and active flag are added to the event list. The event goes out once after the loop,
 * with EventType DeviceChanged, even when no entry was flagged.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Ext.Persist;
    using IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class DeviceChangeNotificationWorkHandler : WorkHandler<ChangedDeviceListRequest, object>
    {
        private readonly IDeviceDS deviceDS;
        private readonly IEventNotification eventNotification;
        private readonly IDeviceCache deviceCache;

        public DeviceChangeNotificationWorkHandler(IWorkResultResponder responder, IDeviceDS deviceDS, IEventNotification eventNotification, IDeviceCache deviceCache)
            : base(responder)
        {
            this.deviceDS = deviceDS;
            this.eventNotification = eventNotification;
            this.deviceCache = deviceCache;
        }

        public override WorkType WorkType => WorkType.ChangeDeviceList;

        protected override Task HandleAsync(IDictionary<string, string> correlationData, ChangedDeviceListRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, nameof(request));
            Guard.ArgumentNotNull(request.DeviceList, nameof(request.DeviceList));

            IList<ChangedDeviceRequest> deviceListChangedRequest = request.DeviceList;

            List<DeviceChangeNotificationData> notifyList = new List<DeviceChangeNotificationData>();
            foreach (ChangedDeviceRequest deviceRequest in deviceListChangedRequest)
            {
                // Each entry's CacheDevice and DeviceIdentity are dereferenced directly, so both
                // must be set.
                DSDevice dsDevice = this.deviceDS.GetDeviceByDeviceId(deviceRequest.CacheDevice.DeviceIdentity.DeviceId);
                // Credentials are copied from the store before UpdateDevice so the cache keeps
                // them; an entry that brings its own credentials keeps those.
                if (dsDevice != null && deviceRequest.CacheDevice.DeviceCredentials == null)
                {
                    deviceRequest.CacheDevice.DeviceCredentials = dsDevice.DeviceCredentials;
                }

                this.deviceCache.UpdateDevice(deviceRequest.CacheDevice);

                if (deviceRequest.IsNotified)
                {
                    notifyList.Add(new DeviceChangeNotificationData() { Addressing = deviceRequest.CacheDevice.Addressing, DeviceIdentity = deviceRequest.CacheDevice.DeviceIdentity, IsActiveDevice = deviceRequest.CacheDevice.IsActiveDevice });
                }
            }

            DeviceEventInfo deviceEvent = new DeviceEventInfo()
            {
                DevicesToNotify = notifyList,
                EventType = "DeviceChanged",
            };

            // If any entry throws inside the loop, earlier entries are already cached but no event
            // is sent.
            this.eventNotification.SendDeviceChangeNotification(deviceEvent);

            return Task.FromResult(0);
        }
    }
}
