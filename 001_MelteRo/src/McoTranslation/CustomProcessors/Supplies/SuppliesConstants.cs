/*
 * Holds the fixed element names and XPath strings for reading supply and consumable data from
 * several XML layouts, plus lookup tables that map one shared set of field keys to where each
 * field sits in each layout. Absolute paths locate a container node, such as a Supplies element,
 * an LEDM document root, or a node under UsageCollection/Asset/Result. The dictionaries then give
 * the relative path of each field below a single supply, agent, consumable or maintenance item.
 * Each dictionary is built once by its private factory method when the type initializes, and it
 * lives in a static field that every caller shares. Keys with no matching node in a layout map to
 * the literal "NoIdentifier" rather than to a path.
 */
using System;
using System.Collections.Generic;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// The class is static and internal, so it is never instantiated and is visible only inside its
    /// assembly. All of its state is the constants and static fields below.
    /// </summary>
    internal static class SuppliesConstants
    {
        #region const

        #region element
        /// <summary>
        /// Several of these values serve as dictionary keys in the maps further down. Changing a
        /// value here therefore changes the key that callers must look up in every map that uses
        /// the constant.
        /// </summary>
        internal const string PrtMarkerSupplies = "PrtMarkerSupplies";
        internal const string Supplies = "Supplies";
        internal const string Supply = "Supply";
        internal const string DeviceUsageCounters = "DeviceUsageCountersForSupplies";
        /// <summary>
        /// ConsumableType is a key in every map in this class. In the maintenance map it selects
        /// the kit name element rather than a type enum.
        /// </summary>
        internal const string ConsumableType = "ConsumableType";
        internal const string CartridgeMemoryTagData1 = "CartridgeMemoryTagData1";
        internal const string AtVeryLowAction = "AtVeryLowAction";
        internal const string Status = "Status";
        internal const string Symbol = "Symbol";
        internal const string StatusList = "StatusList";
        internal const string Value = "Value";
        internal const string Markercolor = "Markercolor";
        internal const string Unit = "Unit";
        internal const string AtLowAction = "AtLowAction";
        internal const string Capacity = "Capacity";
        internal const string MaxCapacity = "MaxCapacity";
        internal const string EstimatedPagesRemaining = "EstimatedPagesRemaining";
        internal const string ConsumableManufacturingSignature = "ConsumableManufacturingSignature";
        internal const string CartridgeDigitalSignature = "CartridgeDigitalSignature";
        internal const string CartridgePagesPrinted = "CartridgePagesPrinted";
        internal const string CartridgeExpirationDate = "CartridgeExpirationDate";
        /// <summary>
        /// Date is a key only in the two OZone tuple maps. The string-valued maps use
        /// "ManufacturerDate" for their manufacturing date instead.
        /// </summary>
        internal const string Date = "Date";
        /// <summary>
        /// These two values are lowercase, unlike the other constants here, so any ordinal
        /// comparison against them has to match that casing.
        /// </summary>
        internal const string Toner = "toner";
        internal const string TonerCartridge = "tonerCartridge";
        internal const string Level = "Level";
        internal const string ConsumableLowThreshold = "ConsumableLowThreshold";
        internal const string PrtMarkerSuppliesType = "PrtMarkerSuppliesType";
        internal const string PrtMarkerColorantValue = "PrtMarkerColorantValue";
        internal const string PrtMarkerSuppliesDescription = "PrtMarkerSuppliesDescription";
        internal const string ManufactureName = "ManufactureName";
        internal const string MaintenanceKitName = "MaintenanceKitName";
        internal const string MaintenanceKitState = "MaintenanceKitState";
        internal const string MaintenanceKitLevelRemaining = "MaintenanceKitLevelRemaining";
        internal const string MaintenanceKitThreshold = "MaintenanceKitThreshold";
        internal const string MaintenanceKitCurrentUsage = "MaintenanceKitCurrentUsage";
        internal const string LastUsedDate = "LastUsedDate";
        #endregion

        #region Xpath For UsageCollection
        /// <summary>
        /// "xmlns" is the prefix XML reserves for namespace declaration attributes.
        /// </summary>
        internal const string XmlnsPrefix = "xmlns";
        /// <summary>
        /// UsageCollection is the local name of the element that every "/ns:UsageCollection" path
        /// below starts from.
        /// </summary>
        internal const string UsageCollection = "UsageCollection";

        /// <summary>
        /// The path is absolute, so it starts at the document root whatever the context node is.
        /// The evaluator needs a namespace resolver that binds the ns prefix, because .NET XPath
        /// throws on an undefined prefix.
        /// </summary>
        internal const string DeviceSuppliesXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:WsUsage/ns:DeviceSupplies";
        #endregion

        #region Xpath For Supplies
        /// <summary>
        /// This selects the Supplies element inside an Envelope/Body wrapper. The s and supplies
        /// prefixes must both be bound before evaluation.
        /// </summary>
        internal const string SuppliesXPath = "/s:Envelope/s:Body/supplies:Supplies";
        /// <summary>
        /// The path is rooted at supplies:Supplies, not at Envelope, so it matches only where
        /// Supplies is the document element. Run against the full Envelope document, it selects
        /// nothing. It uses both the supplies and the sup prefixes.
        /// </summary>
        internal const string SupplyXPath = "/supplies:Supplies/supplies:SupplyList/sup:Supply";
        /// <summary>
        /// AgentXPath follows the same structure as SupplyXPath but goes through AgentList/Agent.
        /// AgentSubMcosXPaths maps its Supply key to "sup:Agent", the same last step as this path.
        /// </summary>
        internal const string AgentXPath = "/supplies:Supplies/supplies:AgentList/sup:Agent";

        /// <summary>
        /// These three paths share the UsageCollection/Asset/Result/LEDMUsage prefix and differ
        /// only in their final element. ProductConfigXPath selects ns:ProductUsage, whatever its
        /// name says.
        /// </summary>
        internal const string ConsumableConfigXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:ConsumableConfig";
        internal const string MaintenanceSettingsXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:MaintenanceSettings";
        internal const string ProductConfigXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:ProductUsage";
        #endregion

        #region XPath for LEDM
        /// <summary>
        /// These are the document elements of the LEDM payloads. Since the paths are absolute, they
        /// match only when the element is the document's root, not when it is nested under
        /// UsageCollection as in the paths above.
        /// </summary>
        internal const string ConsumableConfigDynXPath = "/ccdyn:ConsumableConfigDyn";
        internal const string MaintenanceInfoSettingsXPath = "/mt:Settings";
        internal const string ProductUsageDynXPath = "/pudyn:ProductUsageDyn";

        /// <summary>
        /// This selects every SupportedConsumable node. The SupportedConsumable maps carry the
        /// relative paths of the fields read beneath such a node.
        /// </summary>
        internal const string SupportedConsumablesXPath = "/ccdyn:ConsumableConfigDyn/ccdyn:ProductConsumableInfo/ccdyn:SupportedConsumables/ccdyn:SupportedConsumable";
        /// <summary>
        /// This selects the ConsumableInfo children of ConsumableConfigDyn. The ConsumableInfo
        /// maps' paths, such as "dd:Warranty/dd:ExpirationDate", are relative and expect a node
        /// like this as their context.
        /// </summary>
        internal const string ConsumablesInfoXPath = "/ccdyn:ConsumableConfigDyn/ccdyn:ConsumableInfo";
        /// <summary>
        /// This selects MaintenanceInfo under the mt:Settings root. The maintenance map's
        /// mt-prefixed relative paths expect this node as their context.
        /// </summary>
        internal const string MaintenanceInfoXPath = "/mt:Settings/mt:MaintenanceInfo";
        /// <summary>
        /// This selects each Consumable under ConsumableSubunit. The pudyn prefix used here also
        /// appears inside the ConsumableInfo maps, so any resolver that evaluates those maps has to
        /// bind pudyn as well.
        /// </summary>
        internal const string ProductUsagePath = "/pudyn:ProductUsageDyn/pudyn:ConsumableSubunit/pudyn:Consumable";
        /// <summary>
        /// This path is relative, with no leading slash, so it depends on the context node. From a
        /// ConsumableInfo node it would match only a direct ExpirationDate child, while the
        /// ConsumableInfo maps reach the date through dd:Warranty.
        /// </summary>
        internal const string CartridgeExpirationDateXPath = "dd:ExpirationDate";
        #endregion
        #region XPath for OZone
        /// <summary>
        /// The OZone paths branch from Result into ns:Usage. The element names they end with,
        /// TonerInfo and Consumable, come back as the ConsumableType names in TonerXPaths.
        /// </summary>
        internal const string TonerInfoXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:Usage/ns:TonerInfo";
        internal const string ConsumableXPath = "/ns:UsageCollection/ns:Asset/ns:Result/ns:Usage/ns:Consumable";
        #endregion
        #endregion

        #region Supplies
        /// <summary>
        /// Static fields initialize in textual order on the first access to any of them. Each
        /// factory reads only const strings, which are compile-time constants, so that order does
        /// not matter. The fields are not readonly and hold mutable dictionaries, so a change any
        /// caller makes is seen by all later users.
        /// </summary>
        internal static Dictionary<string, string> SupplySubMcosXPaths = GetSupplyXPaths();

        /// <summary>
        /// The keys here are a superset of SupplySubMcosXPaths: every supply key, plus
        /// CartridgeInfoPrevious and the keys that start with "Previous".
        /// </summary>
        internal static Dictionary<string, string> AgentSubMcosXPaths = GetAgentXPaths();

        /// <summary>
        /// The DI and DL fields come in pairs built by separate factories. Each pair holds distinct
        /// dictionary instances even where the entries are the same.
        /// </summary>
        internal static Dictionary<string, string> SupportedConsumableSubMcosXPathsDI = GetSupportedConsumableSubMcosXPathsForDI();

        internal static Dictionary<string, string> ConsumableInfoSubMcosXPathsDI = GetConsumableInfoSubMcosXPathsForDI();

        internal static Dictionary<string, string> MaintenanceInfoSubMcosXPathsDI = GetMaintenanceInfoSubMcosXPathsForDI();

        /// <summary>
        /// This map's entries match SupportedConsumableSubMcosXPathsDI one for one. A change to
        /// either factory does not carry over to the other.
        /// </summary>
        internal static Dictionary<string, string> SupportedConsumableSubMcosXPathsDL = GetSupportedConsumableSubMcosXPathsForDL();

        internal static Dictionary<string, string> ConsumableInfoSubMcosXPathsDL = GetConsumableInfoSubMcosXPathsForDL();

        /// <summary>
        /// Unlike the other string maps, the values here are bare camelCase names without namespace
        /// prefixes.
        /// </summary>
        internal static Dictionary<string, string> SuppliesInfoXpathCdm = GetSuppliesInfoCdm();

        /// <summary>
        /// Each value pairs an OzXpathType tag (Element or Attribute) with an unprefixed node name,
        /// so a caller learns both what to read and which kind of node to read it from.
        /// </summary>
        internal static Dictionary<string, Tuple<OzXpathType, string>> TonerXPaths = GetTonerXPaths();

        internal static Dictionary<string, Tuple<OzXpathType, string>> ConsumableXPaths = GetConsumableXPaths();

        #region private method to initial static member
        /// <summary>
        /// The map gives one relative path per field below a Supply element. The Supply key itself
        /// holds the item element step. Most identity and capacity keys are "NoIdentifier" here,
        /// while AgentSubMcosXPaths gives real paths for the same keys.
        /// </summary>
        private static Dictionary<string, string> GetSupplyXPaths()
        {
            // A collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException during type initialization instead of replacing the earlier entry.
            // Two keys may still share one path, as StatusListJedi and Status do here.
            return new Dictionary<string, string>
            {
                // Supply
                { Supply, "sup:Supply"},
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "dd:Description"},
                { "ConsumableModelNumber", "dd:ProductNumber"},
                { "SerialNumber", "NoIdentifier"},
                { "Manufacturer", "dd:Manufacturer"},
                { "ManufacturerName", "dd:Name"},
                { "ManufacturerDate", "NoIdentifier"},
                { Level, "dd:ApproxPercentRemaining"}, //PEP-5246
                { AtVeryLowAction, "sup:AtVeryLowAction"},
                { ConsumableLowThreshold, "dd:ConsumableLowThreshold"},
                { "StatusListJedi", "dd:ConsumableState" },
                { Status, "dd:ConsumableState"},
                { EstimatedPagesRemaining, "NoIdentifier"},
                { "SelectabilityNumber", "NoIdentifier"},
                { "ApproximatePagesRemaining", "sup:ApproximatePagesRemaining"},
                { "ApproximatePagesRemainingSymbol", "NoIdentifier"},
                { "ApproximatePagesRemainingValue", "dd:ApproximatePagesRemainingValue"},
                { "CartridgeModelInformation", "NoIdentifier"},
                { "CartridgeModelLife", "NoIdentifier"},
                { "SupportedPartNumbers", "NoIdentifier"},
                { Markercolor, "NoIdentifier"},
                { Capacity, "NoIdentifier"},
                { "CapacityMaxCapacity", "NoIdentifier"},
                { "CapacityUnit", "NoIdentifier"},
                { "Installation", "NoIdentifier"},
                { "InstallationDate", "NoIdentifier"},
                { LastUsedDate, "NoIdentifier"},
                { "RawElabelData", "NoIdentifier"},
                { "RawElabelDataCartridgeMemoryTagData1", "NoIdentifier"},
                { "RawElabelDataCartridgeMemoryTagData2", "NoIdentifier"},
                { "RawElabelDataElabelMask", "NoIdentifier"},
                { CartridgeDigitalSignature, "NoIdentifier"},
                { ConsumableManufacturingSignature, "NoIdentifier"},
                { AtLowAction, "NoIdentifier"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "NoIdentifier"}, //PEP-5247
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"},
                { "CartridgeInfo", "NoIdentifier"}
            };
        }

        /// <summary>
        /// Agent items use the same key set as Supply items, and most of those keys get real dd or
        /// sup paths here. CartridgePagesPrinted and the three PrtMarker keys stay "NoIdentifier".
        /// For example, SerialNumber is "NoIdentifier" in the supply map but "dd:SerialNumber"
        /// here.
        /// </summary>
        private static Dictionary<string, string> GetAgentXPaths()
        {
            return new Dictionary<string, string>
            {
                // Supply
                { Supply, "sup:Agent"},
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "dd:Description"},
                { "ConsumableModelNumber", "dd:ProductNumber"},
                { "SerialNumber", "dd:SerialNumber"},
                { "Manufacturer", "dd:Manufacturer"},
                { "ManufacturerName", "dd:Name"},
                { "ManufacturerDate",  "dd:Date"},
                { Level, "dd:ApproxPercentRemaining"}, //PEP-5246
                { AtVeryLowAction, "sup:AtVeryLowAction"},
                { ConsumableLowThreshold, "dd:ConsumableLowThreshold"},
                { "StatusListJedi", "dd:ConsumableState" },
                { Status, "dd:ConsumableState"},
                { EstimatedPagesRemaining, "dd:EstimatedPagesRemaining"},
                { "SelectabilityNumber", "dd:SelectabilityNumber"},
                { "ApproximatePagesRemaining", "sup:ApproximatePagesRemaining"},
                { "ApproximatePagesRemainingSymbol", "dd:ApproximatePagesRemainingSymbol"},
                { "ApproximatePagesRemainingValue", "dd:ApproximatePagesRemainingValue"},
                { "CartridgeModelInformation", "dd:CartridgeModelInformation"},
                { "CartridgeModelLife", "dd:CartridgeModelLife"},
                { "SupportedPartNumbers", "sup:SupportedPartNumbers"},
                { Markercolor, "dd:MarkerColor"},
                { Capacity, "dd:Capacity"},
                { "CapacityMaxCapacity", "dd:MaxCapacity"},
                { "CapacityUnit", "dd:Unit"},
                { "Installation", "dd:Installation"},
                { "InstallationDate", "dd:Date"},
                { LastUsedDate, "dd:LastUse"},
                { "RawElabelData", "sup:RawElabelData"},
                { "RawElabelDataCartridgeMemoryTagData1", "dd:CartridgeMemoryTagData1"},
                { "RawElabelDataCartridgeMemoryTagData2", "dd:CartridgeMemoryTagData2"},
                { "RawElabelDataElabelMask", "sup:ElabelMask"},
                { CartridgeDigitalSignature, "sup:WebServiceAccessData"},
                { ConsumableManufacturingSignature, "dd:ConsumableManufacturingSignature"},
                { AtLowAction, "sup:AtLowAction"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "sup:AgentID"}, //PEP-5247
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"},
                { "CartridgeInfo", "sup:CartridgeInfo"},
                { "CartridgeInfoPrevious", "sup:Previous"},
                { "PreviousCartridgeModelInformation", "dd:CartridgeModelInformation"},
                { "PreviousCartridgeModelLife", "dd:CartridgeModelLife"},
                { "PreviousManufacturer", "dd:Manufacturer" },
                { "PreviousSerialNumber", "dd:SerialNumber" },
                { "PreviousInstallation", "dd:Installation"},
                { "PreviousReplacementDate", "sup:RecordedDateTime" },
                { "PreviousConsumableState", "dd:ConsumableState"},
                { "PreviousCanonMade", "sup:CanonMade"},
                { "PreviousNewCartridge", "sup:NewCartridge"},
                { "PreviousEngineJobCount", "sup:EngineJobCount"},
                { "PreviousEngineTonerRemaining", "sup:EngineTonerRemaining"},
                { "PreviousFormatterDesignatedRemainingToner", "sup:FormatterDesignatedRemainingToner"}
            };
        }

        /// <summary>
        /// Only five keys have paths here: ConsumableType, SelectabilityNumber, Markercolor and the
        /// two CartridgeMemoryTagData keys. Every other key maps to "NoIdentifier". The key set
        /// also adds CartridgeMemoryTagData1/2, CartridgeExpirationDate and
        /// CartridgePageYieldUnits, none of which the supply and agent maps use.
        /// </summary>
        private static Dictionary<string, string> GetSupportedConsumableSubMcosXPathsForDI()
        {
            return new Dictionary<string, string>
            {
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "NoIdentifier"},
                { "ConsumableModelNumber", "NoIdentifier"},
                { "SerialNumber", "NoIdentifier"},
                { "Manufacturer", "NoIdentifier"},
                { "ManufacturerName", "NoIdentifier"},
                { "ManufacturerDate", "NoIdentifier"},
                { Level, "NoIdentifier"},
                { ConsumableLowThreshold, "NoIdentifier"},
                { Status, "NoIdentifier"},
                { EstimatedPagesRemaining, "NoIdentifier"},
                { "SelectabilityNumber", "dd:ConsumableSelectibilityNumber"},
                { "CartridgeModelInformation", "NoIdentifier"},
                { "CartridgeModelLife", "NoIdentifier"},
                { Markercolor, "dd:ConsumableLabelCode"},
                { Capacity, "NoIdentifier"},
                { "CapacityMaxCapacity", "NoIdentifier"},
                { "CapacityUnit", "NoIdentifier"},
                { CartridgeMemoryTagData1, "dd:CartridgeMemoryTagData1"},
                { "CartridgeMemoryTagData2", "dd:CartridgeMemoryTagData2"},
                { "Installation", "NoIdentifier"},
                { "InstallationDate", "NoIdentifier"},
                { LastUsedDate, "NoIdentifier"},
                { CartridgeDigitalSignature, "NoIdentifier"},
                { ConsumableManufacturingSignature, "NoIdentifier"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "NoIdentifier"}, //PEP-5247
                { CartridgeExpirationDate, "NoIdentifier"},
                { "CartridgePageYieldUnits", "NoIdentifier"},
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"}
            };
        }

        /// <summary>
        /// This factory returns entries identical to GetSupportedConsumableSubMcosXPathsForDI,
        /// which is a separate method, so each must be edited on its own.
        /// </summary>
        private static Dictionary<string, string> GetSupportedConsumableSubMcosXPathsForDL()
        {
            return new Dictionary<string, string>
            {
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "NoIdentifier"},
                { "ConsumableModelNumber", "NoIdentifier"},
                { "SerialNumber", "NoIdentifier"},
                { "Manufacturer", "NoIdentifier"},
                { "ManufacturerName", "NoIdentifier"},
                { "ManufacturerDate", "NoIdentifier"},
                { Level, "NoIdentifier"},
                { ConsumableLowThreshold, "NoIdentifier"},
                { Status, "NoIdentifier"},
                { EstimatedPagesRemaining, "NoIdentifier"},
                { "SelectabilityNumber", "dd:ConsumableSelectibilityNumber"},
                { "CartridgeModelInformation", "NoIdentifier"},
                { "CartridgeModelLife", "NoIdentifier"},
                { Markercolor, "dd:ConsumableLabelCode"},
                { Capacity, "NoIdentifier"},
                { "CapacityMaxCapacity", "NoIdentifier"},
                { "CapacityUnit", "NoIdentifier"},
                { CartridgeMemoryTagData1, "dd:CartridgeMemoryTagData1"},
                { "CartridgeMemoryTagData2", "dd:CartridgeMemoryTagData2"},
                { "Installation", "NoIdentifier"},
                { "InstallationDate", "NoIdentifier"},
                { LastUsedDate, "NoIdentifier"},
                { CartridgeDigitalSignature, "NoIdentifier"},
                { ConsumableManufacturingSignature, "NoIdentifier"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "NoIdentifier"}, //PEP-5247
                { CartridgeExpirationDate, "NoIdentifier"},
                { "CartridgePageYieldUnits", "NoIdentifier"},
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"}
            };
        }

        /// <summary>
        /// Several values here are multi-step relative paths, such as
        /// "dd:ConsumableLifeState/dd:ConsumableState", and they mix the dd, pudyn and ccdyn
        /// prefixes, so a resolver must bind all three. This map differs from the DL map only in
        /// the Manufacturer and ManufacturerName paths.
        /// </summary>
        private static Dictionary<string, string> GetConsumableInfoSubMcosXPathsForDI()
        {
            // StatusList and Status share one path, and so do CartridgeDigitalSignature and
            // ConsumableManufacturingSignature. Each pair therefore reads the same node under two
            // keys.
            return new Dictionary<string, string>
            {
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "dd:ConsumableFamilyName"},
                { "ConsumableModelNumber", "dd:ProductNumber"},
                { "SerialNumber", "dd:SerialNumber"},
                { "Manufacturer", "dd:ConsumableLifeState"},
                { "ManufacturerName", "dd:Brand"},
                { "ManufacturerDate", "dd:Date"},
                { Level, "dd:ConsumableRawPercentageLevelRemaining"},
                { ConsumableLowThreshold, "dd:ConsumableLowThreshold"},
                { StatusList, "dd:ConsumableLifeState/dd:ConsumableState"},
                { Status, "dd:ConsumableLifeState/dd:ConsumableState"},
                { CartridgeMemoryTagData1, "dd:CartridgeMemoryTagData1"},
                { "CartridgeMemoryTagData2", "dd:CartridgeMemoryTagData2"},
                { EstimatedPagesRemaining, "dd:EstimatedPagesRemaining"},
                { "ApproximatePagesRemaining", "pudyn:ApproximatePagesRemainingSymbol"},
                { "SelectabilityNumber", "dd:ConsumableSelectibilityNumber"},
                { "CartridgeModelInformation", "dd:CartridgeModelInformation"},
                { "CartridgeModelLife", "dd:CartridgeModelLife"},
                { Markercolor, "dd:ConsumableLabelCode"},
                { Capacity, "dd:Capacity"},
                { "CapacityMaxCapacity", "dd:MaxCapacity"},
                { "CapacityUnit", "dd:Unit"},
                { "Installation", "dd:Installation"},
                { "InstallationDate", "dd:Date"},
                { LastUsedDate, "dd:ConsumableLastUsedDate"},
                { CartridgeDigitalSignature, "dd:ConsumableManufacturingSignature"},
                { ConsumableManufacturingSignature, "dd:ConsumableManufacturingSignature"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "ccdyn:ConsumableUniqueID"}, //PEP-5247
                { CartridgeExpirationDate, "dd:Warranty/dd:ExpirationDate"},
                { "CartridgePageYieldUnits", "dd:ConsumableEstimatedPages/dd:PageYieldUnits"},
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"}
            };
        }

        /// <summary>
        /// The maintenance map uses its own small key set. Only ConsumableType is shared with the
        /// other maps, and here it maps to the kit name element. The Threshold and CurrentUsage
        /// paths both run through mt:UsageLifeInfo.
        /// </summary>
        private static Dictionary<string, string> GetMaintenanceInfoSubMcosXPathsForDI()
        {
            return new Dictionary<string, string>
            {
                { ConsumableType, "mt:MaintenanceKitName"},
                { MaintenanceKitState, "mt:MaintenanceKitState"},
                { MaintenanceKitLevelRemaining, "mt:PercentageLevelRemaining"},
                { MaintenanceKitThreshold, "mt:UsageLifeInfo/mt:Threshold"},
                { MaintenanceKitCurrentUsage, "mt:UsageLifeInfo/mt:CurrentUsage"},
            };
        }

        /// <summary>
        /// This map matches GetConsumableInfoSubMcosXPathsForDI except for two entries:
        /// Manufacturer reads "dd:Manufacturer" instead of "dd:ConsumableLifeState", and
        /// ManufacturerName reads "dd:Name" instead of "dd:Brand".
        /// </summary>
        private static Dictionary<string, string> GetConsumableInfoSubMcosXPathsForDL()
        {
            return new Dictionary<string, string>
            {
                { ConsumableType, "dd:ConsumableTypeEnum"},
                { "Description", "dd:ConsumableFamilyName"},
                { "ConsumableModelNumber", "dd:ProductNumber"},
                { "SerialNumber", "dd:SerialNumber"},
                { "Manufacturer", "dd:Manufacturer"},
                { "ManufacturerName", "dd:Name"},
                { "ManufacturerDate", "dd:Date"},
                { Level, "dd:ConsumableRawPercentageLevelRemaining"},
                { ConsumableLowThreshold, "dd:ConsumableLowThreshold"},
                { StatusList, "dd:ConsumableLifeState/dd:ConsumableState"},
                { Status, "dd:ConsumableLifeState/dd:ConsumableState"},
                { CartridgeMemoryTagData1, "dd:CartridgeMemoryTagData1"},
                { "CartridgeMemoryTagData2", "dd:CartridgeMemoryTagData2"},
                { EstimatedPagesRemaining, "dd:EstimatedPagesRemaining"},
                { "ApproximatePagesRemaining", "pudyn:ApproximatePagesRemainingSymbol"},
                { "SelectabilityNumber", "dd:ConsumableSelectibilityNumber"},
                { "CartridgeModelInformation", "dd:CartridgeModelInformation"},
                { "CartridgeModelLife", "dd:CartridgeModelLife"},
                { Markercolor, "dd:ConsumableLabelCode"},
                { Capacity, "dd:Capacity"},
                { "CapacityMaxCapacity", "dd:MaxCapacity"},
                { "CapacityUnit", "dd:Unit"},
                { "Installation", "dd:Installation"},
                { "InstallationDate", "dd:Date"},
                { LastUsedDate, "dd:ConsumableLastUsedDate"},
                { CartridgeDigitalSignature, "dd:ConsumableManufacturingSignature"},
                { ConsumableManufacturingSignature, "dd:ConsumableManufacturingSignature"},
                { CartridgePagesPrinted, "NoIdentifier"},
                { "SupplyUniqueIdentifier", "ccdyn:ConsumableUniqueID"}, //PEP-5247
                { CartridgeExpirationDate, "dd:Warranty/dd:ExpirationDate"},
                { "CartridgePageYieldUnits", "dd:ConsumableEstimatedPages/dd:PageYieldUnits"},
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"}
            };
        }

        /// <summary>
        /// The names here carry no namespace prefix. ConsumableType maps to the element name
        /// TonerInfo, which is also the last step of TonerInfoXPath. Markercolor is the only entry
        /// tagged Attribute, and even the "NoIdentifier" entries are tagged Element.
        /// </summary>
        private static Dictionary<string, Tuple<OzXpathType, string>> GetTonerXPaths()
        {
            return new Dictionary<string, Tuple<OzXpathType, string>>
            {
                { ConsumableType, Tuple.Create(OzXpathType.Element, "TonerInfo")},
                { "ConsumableModelNumber", Tuple.Create(OzXpathType.Element, "CartridgeModelNumber")},
                { "SerialNumber", Tuple.Create(OzXpathType.Element, "CartridgeSerialNumber")},
                { Date, Tuple.Create(OzXpathType.Element, "CartridgeManufactureDate")},
                { Level, Tuple.Create(OzXpathType.Element, "TonerLevel")},
                { Status, Tuple.Create(OzXpathType.Element, "TonerConsumableState")},
                { Markercolor, Tuple.Create(OzXpathType.Attribute, "TonerColor")},
                { PrtMarkerSuppliesType, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { PrtMarkerColorantValue, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { PrtMarkerSuppliesDescription, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { ManufactureName, Tuple.Create(OzXpathType.Element, "NoIdentifier")}
            };
        }

        /// <summary>
        /// This map has the same keys as the toner map, so callers can read either with one key
        /// list. Here ConsumableType is the only Attribute entry, taken from MaintenanceKitType.
        /// Level reads the MaintenanceKit element.
        /// </summary>
        private static Dictionary<string, Tuple<OzXpathType, string>> GetConsumableXPaths()
        {
            return new Dictionary<string, Tuple<OzXpathType, string>>
            {
                { ConsumableType, Tuple.Create(OzXpathType.Attribute, "MaintenanceKitType")},
                { "ConsumableModelNumber", Tuple.Create(OzXpathType.Element, "ConsumableModelNumber")},
                { "SerialNumber", Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { Date, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { Level, Tuple.Create(OzXpathType.Element, "MaintenanceKit")},
                { Status, Tuple.Create(OzXpathType.Element, "MaintenanceKitConsumableState")},
                { Markercolor, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { PrtMarkerSuppliesType, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { PrtMarkerColorantValue, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { PrtMarkerSuppliesDescription, Tuple.Create(OzXpathType.Element, "NoIdentifier")},
                { ManufactureName, Tuple.Create(OzXpathType.Element, "NoIdentifier")}
            };
        }

        /// <summary>
        /// This map has fewer keys than the XML maps. StatusList and Status both map to
        /// "stateReasons[*]", which, unlike the other bare names, is written in array-wildcard
        /// form. Manufacturer, Installation and the PrtMarker keys map to "NoIdentifier".
        /// </summary>
        private static Dictionary<string, string> GetSuppliesInfoCdm()
        {
            return new Dictionary<string, string>
            {
                { ConsumableType, "supplyType"},
                { "ConsumableModelNumber", "productNumber"},
                { "SerialNumber", "serialNumber"},
                { Markercolor, "supplyColorCode"},
                { "Manufacturer", "NoIdentifier"},
                { "ManufacturerName", "brand"},
                { "ManufacturerDate", "manufactureDate"},
                { Level, "percentLifeRemaining"},
                { StatusList, "stateReasons[*]"},
                { Status, "stateReasons[*]"},
                { "ApproximatePagesRemaining", "approximatePagesRemainingDisplaySymbol"},
                { "SelectabilityNumber", "orderSelectabilityNumber"},
                { "Installation", "NoIdentifier"},
                { "InstallationDate", "firstInstallDate"},
                { LastUsedDate, "lastUsedDate"},
                { "SupplyUniqueIdentifier", "supplyUniqueId"},
                { PrtMarkerSuppliesType, "NoIdentifier"},
                { PrtMarkerColorantValue, "NoIdentifier"},
                { PrtMarkerSuppliesDescription, "NoIdentifier"}
            };
        }
        #endregion
        #endregion
    }
}
