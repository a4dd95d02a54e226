/*
 * String constants for LEDM queries: resource paths beginning with a slash, ledm: and dd: prefixed
 * type and element names, and XPath expressions for firmware details.
 */
namespace MelteRo.Steps.MpsBilling.Protocols
{
    public struct LedmDefs
    {
        public const string KLedmDiscoveryTree = "/DevMgmt/DiscoveryTree.xml";
        public const string KMaintenanceSettings = "/Maintenance/Settings";
        public const string KLedmSupportedTree = "ledm:SupportedTree";
        public const string KLedmSupportedIfc = "ledm:SupportedIfc";
        public const string KLedmResourceType = "dd:ResourceType";
        public const string KLedmResourceUri = "dd:ResourceURI";
        public const string KLedmManifestUri = "ledm:ManifestURI";
        public const string KLedmProductConfigDyn = "ledm:hpLedmProductConfigDyn";
        public const string KLedmProductStatusDyn = "ledm:hpLedmProductStatusDyn";
        public const string KLedmProductUsageDyn = "ledm:hpLedmProductUsageDyn";
        public const string KLedmMaintenanceManifest = "ledm:hpMaintenanceManifest";
        public const string KLedmConsumableConfigDyn = "ledm:hpLedmConsumableConfigDyn";

        public const string KLedmModelNumber = "dd:ProductNumber";

        /// <summary>
        /// local-name() ignores namespace prefixes. This matches a Revision at any depth under a
        /// Version under a ProductInformation, for example
        /// &lt;a:ProductInformation&gt;&lt;b:Version&gt;&lt;c:Revision&gt;, whatever namespaces
        /// those elements use.
        /// </summary>
        public const string KLedmXpathFwRevision = "//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Revision']";
        /// <summary>
        /// Same shape as KLedmXpathFwRevision, but it ends at Date instead of Revision.
        /// </summary>
        public const string KLedmXpathFwDate = "//*[local-name()='ProductInformation']//*[local-name()='Version']//*[local-name()='Date']";
    }
}
