// Stand-in for SignalR's connection settings; the in-process host has no transport that reads them.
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
