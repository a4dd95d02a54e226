using System;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// An event subscription on a device.
    /// </summary>
    public class SubscriptionDetails
    {
        public long? DeviceId { get; set; }
        public string CategoryName { get; set; }
        public Guid SubscriptionGuid { get; set; }
    }
}
