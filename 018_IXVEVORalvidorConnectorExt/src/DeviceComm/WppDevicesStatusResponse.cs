using System;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Body of the token service's "service unavailable" answer: the device's WPP connection
    /// state and when it was last seen (the names of the WPP device status).
    /// </summary>
    public class WppDevicesStatusResponse
    {
        [JsonProperty("connection_state")]
        public WppDeviceConnectionState ConnectionState { get; set; }

        [JsonProperty("last_seen_time")]
        public DateTime LastSeenTime { get; set; }
    }
}
