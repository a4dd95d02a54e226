/*
 * Plain data classes that Newtonsoft.Json fills when it deserializes a JSON identity document.
 * Each property is bound to a camelCase JSON key through its JsonProperty attribute, so the C#
 * property names can change freely but the attribute strings must match the JSON. The makeAndModel
 * key maps to the nested MakeAndModel object. The discovery code reads MakeAndModel.Name,
 * FirmwareVersion, SerialNumber and FirmwareRelease from it.
 */
using Newtonsoft.Json;

namespace MelteRo
{
    public class CdmIdentity
    {
        [JsonProperty("countryRegion")]
        public string CountryRegion { get; set; }
        [JsonProperty("derivativeNumber")]
        public string DerivativeNumber { get; set; }
        [JsonProperty("deviceLanguage")]
        public string DeviceLanguage { get; set; }
        [JsonProperty("deviceUuid")]
        public string DeviceUuid { get; set; }
        [JsonProperty("firmwareCompatibilityId")]
        public string FirmwareCompatibilityId { get; set; }
        [JsonProperty("firmwareDateCode")]
        public string FirmwareDateCode { get; set; }
        [JsonProperty("firmwareRelease")]
        public string FirmwareRelease { get; set; }
        [JsonProperty("firmwareVersion")]
        public string FirmwareVersion { get; set; }
        [JsonProperty("installDate")]
        public string InstallDate { get; set; }
        /// <summary>
        /// Nested JSON object, not a string; discovery derives both the raw and the normalized
        /// model from its Name.
        /// </summary>
        [JsonProperty("makeAndModel")]
        public MakeAndModel MakeAndModel { get; set; }
        [JsonProperty("manufacturer")]
        public string Manufacturer { get; set; }
        [JsonProperty("productNumber")]
        public string ProductNumber { get; set; }
        [JsonProperty("recoveryFirmwareDateCode")]
        public string RecoveryFirmwareDateCode { get; set; }
        [JsonProperty("recoveryFirmwareRelease")]
        public string RecoveryFirmwareRelease { get; set; }
        [JsonProperty("recoveryFirmwareVersion")]
        public string RecoveryFirmwareVersion { get; set; }
        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty("serviceId")]
        public string ServiceId { get; set; }
        [JsonProperty("skuIdentifier")]
        public string SkuIdentifier { get; set; }
        [JsonProperty("managementProfile")]
        public string ManagementProfile { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
    }

    /// <summary>
    /// Target type for the nested makeAndModel object; of its properties, the shown discovery code
    /// reads only Name.
    /// </summary>
    public class MakeAndModel
    {
        [JsonProperty("base")]
        public string Base { get; set; }
        [JsonProperty("family")]
        public string Family { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
