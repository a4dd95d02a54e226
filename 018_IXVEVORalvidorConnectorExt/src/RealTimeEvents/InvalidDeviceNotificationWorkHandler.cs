/*
 * Handles InvalidDeviceList work by wrapping the request's invalid device list in a
 * DeviceEventInfo with the type "InvalidSerialNumber" and passing it to the injected event
 * notification. The work completes synchronously once that call returns.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    public class InvalidDeviceNotificationWorkHandler : WorkHandler<InvalidDeviceListRequest, object>
    {
        private readonly IEventNotification eventNotification;

        public InvalidDeviceNotificationWorkHandler(IWorkResultResponder responder, IEventNotification eventNotification) : base(responder)
        {
            this.eventNotification = eventNotification;
        }

        public override WorkType WorkType { get { return WorkType.InvalidDeviceList; } }

        protected override Task HandleAsync(IDictionary<string, string> correlationData, InvalidDeviceListRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, $"request");
            Guard.ArgumentNotNull(request.InvalidDeviceList, $"request.InvalidDeviceList");

            // Only InvalidDevices is filled here. DevicesToNotify stays null, so the notification
            // receives just the invalid list.
            var deviceToNotify = new DeviceEventInfo { InvalidDevices = request.InvalidDeviceList, EventType = "InvalidSerialNumber" };
            eventNotification.SendDeviceChangeNotification(deviceToNotify);
            // The method is not async, so SendDeviceChangeNotification has already run when this
            // completed task is returned.
            return Task.FromResult(0);
        }
    }
}
