/*
 * Holds one print quality work request read with Newtonsoft.Json, whose attributes bind each
 * property to a camelCase JSON name; unlike the response type, it carries the numeric device id.
 */
using Newtonsoft.Json;
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class PrintQualityWorkRequest
    {
        [JsonProperty(PropertyName = "testRunMetadata")]
        public string TestRunMetadata { get; set; }

        [JsonProperty(PropertyName = "method")]
        public string Method { get; set; }

        [JsonProperty(PropertyName = "uri")]
        public Uri Uri { get; set; }

        [JsonProperty(PropertyName = "deviceId")]
        public long DeviceId { get; set; }

        [JsonProperty(PropertyName = "printData")]
        public PrintData PrintData { get; set; }
    }
}
