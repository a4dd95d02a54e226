/*
 * Fixed names that LedmBucket uses to walk device documents: the discovery tree path, prefixed
 * element names compared with node names, the four resource types looked up in the discovery tree,
 * and XPath queries for the firmware fields.
 */
using System;
using MPSBilling.Core;

namespace MPSBilling.Protocols
{
    public struct LedmDefs
    {
        public static readonly string KLedmHttp = "http://";
        public static readonly string KLedmPort = ":8080";
        public static readonly string KLedmDiscoveryTree = "/DevMgmt/DiscoveryTree.xml";
        /// <summary>
        /// Prefixes are part of these names because XmlNode.Name and GetElementsByTagName compare
        /// qualified names, so a document that uses other prefixes would not match.
        /// </summary>
        public static readonly string KLedmSupportedTree = "ledm:SupportedTree";
        public static readonly string KLedmResourceType = "dd:ResourceType";
        public static readonly string KLedmResourceUri = "dd:ResourceURI";

        /// <summary>
        /// Compared case-insensitively with the ResourceType text in the discovery tree to find
        /// each resource's URI.
        /// </summary>
        public static readonly string KLedmProductConfigDyn = "ledm:hpLedmProductConfigDyn";
        public static readonly string KLedmProductStatusDyn = "ledm:hpLedmProductStatusDyn";
        public static readonly string KLedmProductUsageDyn = "ledm:hpLedmProductUsageDyn";
        public static readonly string KLedmConsumableConfigDyn = "ledm:hpLedmConsumableConfigDyn";
        public static readonly string KLedmProductInfo = "prdcfgdyn:ProductInformation";
        public static readonly string KLedmSerialNr = "dd:SerialNumber";
        public static readonly string KLedmBaseModelName = "dd:MakeAndModel";
        public static readonly string KLedmModelNumber = "dd:ProductNumber";
        public static readonly string KLedmVersion = "dd:Version";
        public static readonly string KLedmFwDate = "dd:Date";
        public static readonly string KLedmFwRevision = "dd:Revision";
        
        /// <summary>
        /// Uses local-name(), so it matches regardless of prefix or namespace. Revision must sit
        /// under a Version somewhere below ProductInformation.
        /// </summary>
        public static readonly string KLedmXpathFwRevision = "//*[local-name()='ProductInformation']" +
                                                             "//*[local-name()='Version']" +
                                                             "//*[local-name()='Revision']";
        /// <summary>
        /// Same path shape ending in Date. It also serves as the fallback when no firmware revision
        /// exists.
        /// </summary>
        public static readonly string KLedmXpathFwDate = "//*[local-name()='ProductInformation']" +
                                                             "//*[local-name()='Version']" +
                                                             "//*[local-name()='Date']";
    }
}
