using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models
{
    /// <summary>
    /// Resolution information of the SDA device.
    /// </summary>
    public class ResolutionInformation
    {
        /// <summary>
        /// Gets or sets the unique instance identifier of the SDA device in RALVIDOR.
        /// This identifier is described by
        /// https://tools.ietf.org/html/rfc4122.
        /// </summary>
        [JsonProperty(PropertyName = "deviceId", Order = 1)]
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the management configuration which the device has
        /// already been enrolled with (if any).
        /// </summary>
        [JsonProperty(PropertyName = "managementContractId", Order = 3)]
        public string ManagementContractId { get; set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        [JsonProperty(PropertyName = "model", Order = 2)]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the identifiers of the protocols of the device.
        /// </summary>
        [JsonProperty(PropertyName = "protocols", Order = 4)]
        public ICollection<string> Protocols { get; set; }
    }
}
