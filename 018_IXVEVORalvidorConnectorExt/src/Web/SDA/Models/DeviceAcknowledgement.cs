using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models
{
    /// <summary>
    /// Device acknowledgement sent in response to device announcement.
    /// </summary>
    public class DeviceAcknowledgement
    {
        /// <summary>
        /// Gets a value indicating whether RALVIDOR has already added the bound
        /// device or accepted the specified device announcement and will try to
        /// manage the device.
        /// </summary>
        [JsonProperty(PropertyName = "connect", Order = 2)]
        public bool Connect { get; internal set; }

        /// <summary>
        /// Gets or sets the unique instance identifier of the SDA device in RALVIDOR.
        /// This identifier for an SDA device is described by
        /// https://tools.ietf.org/html/rfc4122.
        /// </summary>
        [JsonProperty(PropertyName = "deviceId", Order = 1)]
        public string DeviceId { get; set; }
    }
}
