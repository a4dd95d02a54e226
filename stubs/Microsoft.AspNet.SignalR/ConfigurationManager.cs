// Stand-in for SignalR's connection settings: negotiate reports the time-outs, and a network connection that
// stops polling is disconnected after DisconnectTimeout. No web sockets and no keep-alives are served.
using System;

namespace Microsoft.AspNet.SignalR
{
    public class ConfigurationManager
    {
        public int? MaxIncomingWebSocketMessageSize { get; set; } = 64 * 1024;

        public TimeSpan DisconnectTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public TimeSpan TransportConnectTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public TimeSpan? KeepAlive { get; set; } = TimeSpan.FromSeconds(10);
    }
}
