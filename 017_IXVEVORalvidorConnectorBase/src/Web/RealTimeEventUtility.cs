using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public class RealTimeEventUtility : IRealTimeEventUtility
    {
        public RealTimeEventUtility()
        {
        }

        /// <summary>
        /// Wraps one device's events into a RealTimeEventNotification work item. The work
        /// properties dictionary is always empty.
        /// </summary>
        public Work BuildWork(IEnumerable<Event> realTimeEvents, long deviceId)
        {
            Guard.ArgumentNotNull(realTimeEvents, nameof(realTimeEvents));
            Guard.ArgumentNotNull(deviceId, nameof(deviceId));

                    var workProperties = new Dictionary<string, string>();
                    var deviceSubscriptionDetails = new DeviceSubscriptionDetails { Events = realTimeEvents, DeviceId = deviceId };
                    return new Work(WorkType.RealTimeEventNotification, workProperties, deviceSubscriptionDetails);
        }
    }
}
