using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models
{
    /// <summary>
    /// Polling configuration for work requests made by the device.
    /// </summary>
    public class PollingConfiguration
    {
        /// <summary>
        /// Gets or sets the identifier of the work request to include in the polling
        /// request, or absent if no identifier is required.
        /// </summary>
        [JsonProperty(PropertyName = "workRequestId", Order = 4)]
        public string WorkRequestId { get; set; }

        /// <summary>
        /// Gets or sets the interval to wait before polling again for work requests.
        /// </summary>
        [JsonProperty(PropertyName = "workRequestInterval", Order = 1)]
        public int WorkRequestInterval { get; set; }

        /// <summary>
        /// Gets or sets the work request method.
        /// </summary>
        [JsonProperty(PropertyName = "workRequestMethod", Order = 3)]
        public string WorkRequestMethod { get; set; }

        /// <summary>
        /// Gets or sets the work request URL.
        /// </summary>
        [JsonProperty(PropertyName = "workRequestUrl", Order = 2)]
        public string WorkRequestUrl { get; set; }
    }
}
