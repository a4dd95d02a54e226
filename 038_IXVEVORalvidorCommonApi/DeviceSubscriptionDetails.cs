using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The events of one subscribed device, handed to the real-time event handler.
    /// </summary>
    public class DeviceSubscriptionDetails
    {
        public long DeviceId { get; set; }
        public IEnumerable<Event> Events { get; set; }
    }
}
