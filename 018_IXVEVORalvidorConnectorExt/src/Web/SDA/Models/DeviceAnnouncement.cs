using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models
{
    /// <summary>
    /// Device announcement sent by the SDA device.
    /// </summary>
    public class DeviceAnnouncement
    {
        /// <summary>
        /// Gets or sets the FQDN host name of the device, such as printer1.example.com, if
        /// one is available.
        /// </summary>
        [JsonProperty(PropertyName = "hostName", Order = 7)]
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the management configuration which the device has
        /// already been enrolled with (if any).
        /// </summary>
        [JsonProperty(PropertyName = "managementContractId", Order = 4)]
        public string ManagementContractId { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        [JsonProperty(PropertyName = "manufacturer", Order = 1)]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        [JsonProperty(PropertyName = "model", Order = 2)]
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the unique serial number from the device, if one is available.
        /// </summary>
        [JsonProperty(PropertyName = "serialNumber", Order = 3)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the alternative unique serial number from the device, provided if
        /// one is available via SNMP.
        /// </summary>
        [JsonProperty(PropertyName = "serialNumberSnmpPdu", Order = 6)]
        public string SerialNumberSnmp { get; set; }

        /// <summary>
        /// Gets or sets the identifiers of the protocols supported by the device.
        /// </summary>
        [JsonProperty(PropertyName = "supportedProtocols", Order = 5)]
        public ICollection<string> SupportedProtocols { get; set; }
    }
}
