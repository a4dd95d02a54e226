/*
 * Request body that Json.NET writes as "version" and "requestedBeaconingEnabled" keys, both
 * carried as JSON strings.
 */
using System;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    internal class BluetoothLowEnergyDetails
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "requestedBeaconingEnabled")]
        public string RequestedBeaconingEnabled { get; set; }
    }
}
