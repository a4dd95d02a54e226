/*
 * Holds the names of pipelines as string constants, mostly grouped by whether the name contains
 * Snmp, Cdm, Ipp or Ledm, with five names containing none of these at the end. Discovery-prefixed
 * names and their unprefixed relatives are separate strings.
 */
namespace MelteRo.Metadata
{
    /// <summary>
    /// The class is public but every constant is internal, so other assemblies see the type yet can
    /// read none of its members; only code in this assembly can use the names.
    /// </summary>
    public static class PipelineNames
    {
        internal const string DiscoveryGetDeviceFirmwareVersionSnmp = "DiscoveryGetDeviceFirmwareVersionSnmp";

        /// <summary>
        /// DiscoveryGetNetworkModelNumberSnmp and GetNetworkModelNumberSnmp are two different
        /// names, so choosing between them cannot be done by stripping or adding the Discovery
        /// prefix at run time without both existing.
        /// </summary>
        internal const string DiscoveryGetNetworkModelNumberSnmp = "DiscoveryGetNetworkModelNumberSnmp";
        internal const string GetNetworkModelNumberSnmp = "GetNetworkModelNumberSnmp";

        internal const string DiscoveryGetPreCacheSnmp = "DiscoveryGetPreCacheSnmp";

        internal const string DiscoveryGetPrinterModelSnmp = "DiscoveryGetPrinterModelSnmp";
        internal const string GetPrinterModelRawSnmp = "GetPrinterModelRawSnmp";

        internal const string GetNetworkFirmwareVersionSnmp = "GetNetworkFirmwareVersionSnmp";

        internal const string GetDeviceMCIDSnmp = "GetDeviceMCIDSnmp";

        internal const string GetColorSupportSnmp = "GetColorSupportSnmp";

        /// <summary>
        /// The value drops the Snmp ending that the field name carries, so wherever this pipeline
        /// is matched by string it must be "DiscoveryGetPrinterSerialNumber".
        /// </summary>
        internal const string DiscoveryGetPrinterSerialNumberSnmp = "DiscoveryGetPrinterSerialNumber";

        internal const string GetNetworkMacAddressSnmp = "GetNetworkMacAddressSnmp";

        internal const string GetBitronicsCdm = "GetBitronicsCdm";
        internal const string GetFirmwareReleaseCdm = "GetFirmwareReleaseCdm";

        internal const string GetBitronicsIpp = "GetBitronicsIpp";

        internal const string DiscoveryGetNetworkModelNumberLedm = "DiscoveryGetNetworkModelNumberLedm";

        internal const string DiscoveryGetPrinterModelLedm = "DiscoveryGetPrinterModelLedm";
        /// <summary>
        /// DiscoveryGetPrinterModelLedm and DiscoveryGetPrinterModelRawLedm are distinct names. The
        /// Snmp counterpart of the Raw name, GetPrinterModelRawSnmp, has no Discovery prefix.
        /// </summary>
        internal const string DiscoveryGetPrinterModelRawLedm = "DiscoveryGetPrinterModelRawLedm";

        internal const string GetDeviceFirmwareVersionLedm = "GetDeviceFirmwareVersionLedm";

        internal const string GetNetworkFirmwareVersionLedm = "GetNetworkFirmwareVersionLedm";

        internal const string GetPrinterSerialNumberLedm = "GetPrinterSerialNumberLedm";

        internal const string GetLedmProxyPort = "GetLedmProxyPort";

        internal const string GetLedmProxyMcid = "GetLedmProxyMcid";

        internal const string GetLedmProxyUuid = "GetLedmProxyUuid";

        internal const string GetIsNetworkEmbedded = "GetIsNetworkEmbedded";

        internal const string GetEmbeddedNetworkModel = "GetEmbeddedNetworkModel";

        internal const string GetImportAddressBookLocation = "GetImportAddressBookLocation";

        internal const string ClearDeviceUserAccounts = "ClearDeviceUserAccounts";

        internal const string GetSmartDeviceResolutionInformation = "GetSmartDeviceResolutionInformation";
    }
}
