/*
 * Holds the constants used to query a device's web services over HTTPS: the default scheme, port
 * and account, the URN of each service, the element names in the identification response, and the
 * packager IDs. It also holds XPath expressions that find the firmware revision and date in a
 * firmware response. WsBucket pairs each URN with the packager ID of the same service when it
 * builds a request. The file also declares an exception that carries the serial number that was
 * queried, for when a device's identity does not match.
 */
using System;

namespace MPSBilling.Protocols
{
    public struct WsDefs
    {
        public static readonly string kWS_DEFAULT_PROTOCOL = "https";
        public static readonly string kWS_DEFAULT_PORT = "7627";
        public static readonly string kWS_DEFAULT_USERNAME = "guest";
        public static readonly string kWS_DEFAULT_PASSWORD = "";
        public static readonly string kWS_DEVICE_IDENTIFICATION_URN = "urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceIdentification";
        public static readonly string kWS_DEVICE_INFORMATION_URN = "urn:hp:imaging:con:service:systemconfiguration:SystemConfigurationService:DeviceInformation";
        public static readonly string kWS_SUPPLIES_URN = "urn:hp:imaging:con:service:supplies:SuppliesService:Supplies";
        public static readonly string kWS_DEVICE_USAGE_URN = "urn:hp:imaging:con:service:deviceusage:DeviceUsageService";
        public static readonly string kWS_FIM_SERVICE_URN = "urn:hp:imaging:con:service:fim:FIMService";
        /// <summary>
        /// The XPath "." selects the context node itself rather than a named child element.
        /// </summary>
        public static readonly string kTICKET_XPATH = ".";
        public static readonly string kDATA_DICTIONARY_NS = "dd";
        public static readonly string kSERIAL_NUMBER_WS_ELEMENT = "SerialNumber";
        public static readonly string kMODEL_NAME_WS_ELEMENT = "MakeAndModel";
        public static readonly string kPRODUCT_NUMBER_WS_ELEMENT = "ProductNumber";

        /// <summary>
        /// Each packager ID travels with the URN of the same service, for example
        /// kWS_PACKAGER_SUPPLIES_SERVICE with kWS_SUPPLIES_URN.
        /// </summary>
        public static readonly string kWS_PACKAGER_FIM_SERVICE = "GetRequestJedi.FIMService";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_IDENTIFICATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceIdentification";
        public static readonly string kWS_PACKAGER_SYSTEM_CONFIG_DEVICE_INFORMATION_SERVICE = "GetRequestJedi.SystemConfigurationServiceDeviceInformation";
        public static readonly string kWS_PACKAGER_SUPPLIES_SERVICE = "GetRequestJedi.SuppliesServiceSupplies";
        public static readonly string kWS_PACKAGER_DEVICE_USAGE_SERVICE = "GetRequestJedi.DeviceUsageService";

        /// <summary>
        /// local-name() matches elements whatever their namespace prefix, and each "//" step
        /// searches at any depth. So a Revision nested anywhere under Version, AssetMetadata and
        /// Assets is found.
        /// </summary>
        public static readonly string kWS_XPATH_FW_REVISION = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Revision']";
        public static readonly string kWS_XPATH_FW_DATECODE = "//*[local-name()='Assets']//*[local-name()='AssetMetadata']//*[local-name()='Version']//*[local-name()='Date']";

    }
}

namespace MPSBilling.Printers
{
    [Serializable]
    public class DeviceSerialMismatchException : DeviceQueryException
    {
        /// <summary>
        /// Returns an empty string when the parameterless constructor was used.
        /// </summary>
        public virtual string QueriedSerialNumber { get { return _serialNum; } }

        internal string _serialNum = "";

        public DeviceSerialMismatchException()
        {
        }

        public DeviceSerialMismatchException(string serialNum, string msg)
            : base(msg)
        {
            _serialNum = serialNum;
        }
    }   
}
