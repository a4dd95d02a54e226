using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Events a device sends to the connector for a subscription; the token names the subscription.
    /// </summary>
    public class RealTimeEvent
    {
        public string Token { get; set; }
        public List<Event> Events { get; set; }
    }
}
