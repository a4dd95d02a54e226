/*
 * Constants for the web-service usage path: scheme, port, default login, service URNs, packager
 * ids that HttpRequest sends as ticket ids, and XPath expressions for firmware data.
 */
using System;

namespace MelteRo.Steps.MpsBilling.Protocols
{
    /// <summary>
    /// A struct used only to hold static readonly values; it has no instance state.
    /// </summary>
    public struct WsDefs
    {
        public static readonly string kWS_DEFAULT_PROTOCOL = "https";
        /// <summary>
        /// Kept as a string for URL building. HttpRequest sets port 7627 as a literal, so both must
        /// change together.
        /// </summary>
        public static readonly string kWS_DEFAULT_PORT = "7627";
        public static readonly string kWS_DEFAULT_USERNAME = "guest";
        public static readonly string kWS_DEFAULT_PASSWORD = "";
        /// <summary>
        /// Each URN pairs with a packager id and a path in WsBucket; identification and information
        /// share a path and differ only by these.
        /// </summary>
        public static readonly string kWS_DEVICE_IDENTIFICATION_URN = "urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceIdentification";
        public static readonly string kWS_DEVICE_INFORMATION_URN = "urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceInformation";
        public static readonly string kWS_SUPPLIES_URN = "urn:hp:imaging:con:service:supplies:SuppliesService:Supplies";
        public static readonly string kWS_DEVICE_USAGE_URN = "urn:hp:imaging:con:service:deviceusage:DeviceUsageService";
        public static readonly string kWS_FIM_SERVICE_URN = "urn:hp:imaging:con:service:fim:FIMService";
        /// <summary>
        /// In XPath a single dot selects the context node itself.
        /// </summary>
        public static readonly string kTICKET_XPATH = ".";
        public static readonly string kDATA_DICTIONARY_NS = "dd";
        public static readonly string kSERIAL_NUMBER_WS_ELEMENT = "SerialNumber";
        public static readonly string kMODEL_NAME_WS_ELEMENT = "MakeAndModel";
        public static readonly string kPRODUCT_NUMBER_WS_ELEMENT = "ProductNumber";

        public static readonly string kWS_PACKAGER_FIM_SERVICE = "GetRequestJedi.FIMService";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceIdentification";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceInformation";
        public static readonly string kWS_PACKAGER_SUPPLIES_SERVICE = "GetRequestJedi.SuppliesServiceSupplies";
        public static readonly string kWS_PACKAGER_DEVICE_USAGE_SERVICE = "GetRequestJedi.DeviceUsageService";
        /// <summary>
        /// local-name() matches elements whatever their namespace prefix, and the // steps allow
        /// any elements in between; callers take the first match.
        /// </summary>
        public static readonly string kWS_XPATH_FW_REVISION = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Revision']";
        public static readonly string kWS_XPATH_FW_DATECODE = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Date']";
    }
}
