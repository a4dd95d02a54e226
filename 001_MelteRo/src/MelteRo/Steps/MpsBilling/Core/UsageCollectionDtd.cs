/*
 * Builds the DTD for a UsageCollection document and names its root in DocType, both inherited from
 * AbstractXmlDtd. The element and attribute-list declarations are appended to DtdValue with no
 * separator between them. Their order inside DtdValue does not matter to a DTD, but the order of
 * children within each content model does. Items joined by commas must appear in the listed order,
 * ? marks an optional item and * a repeatable one.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    sealed public class UsageCollectionDtd : AbstractXmlDtd
    {
        public UsageCollectionDtd()
        {
            DocType = "UsageCollection";
            // The root carries the appliance, customer pin and transaction id in that order, then
            // zero or more Asset entries; a collection with no assets is valid.
            DtdValue =
                "<!ELEMENT UsageCollection (Appliance , CustomerPin , TransactionID , Asset*)>";
            // An enumeration with one token means the xmlns attribute must be present and equal to
            // UsageCollection.
            DtdValue += "  <!ATTLIST UsageCollection xmlns (UsageCollection) #REQUIRED >";
            // Serial number, id, protocol, model name and result are required. The reported
            // serial, model number and firmware version may be left out, but if present they must
            // sit in their listed places.
            DtdValue +=
                "<!ELEMENT Asset (AssetSerialNumber , AssetId , CollectProtocol, ReportedSerialNumber? , ModelName , ModelNumber? , FirmwareVersion? , Result)>";
            DtdValue += "<!ELEMENT AssetSerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT ErrorCode (#PCDATA)>";
            DtdValue += "<!ELEMENT ErrorDescription (#PCDATA)>";
            // A result holds exactly one of Usage or AssetError, followed by any number of
            // AssetWarning elements.
            DtdValue += "<!ELEMENT Result ((Usage | AssetError) , AssetWarning*)>";
            // Every group inside Usage is optional and repeatable. However, all TonerInfo blocks
            // must come before any Consumable, and so on down to DeviceLog.
            DtdValue +=
                "<!ELEMENT Usage (TonerInfo* , Consumable* , PageCounts* , EIOInfo* , DeviceLog*)>";
            // AssetError, AssetWarning and the Appliance's Error all share the single ErrorCode
            // and ErrorDescription declarations.
            DtdValue += "<!ELEMENT AssetError (ErrorCode , ErrorDescription)>";
            DtdValue +=
                "<!ELEMENT AssetWarning (ErrorCode , ErrorDescription)>";
            // Each unit is allowed only straight after its count, e.g. SimplexCount followed by
            // SimplexUnit; a unit without its count is invalid.
            DtdValue +=
                "<!ELEMENT PageCounts (TotalPageCount? , TotalDuplexCount? , TotalSimplexCount? " +
                ", TotalDimplexCount? , (SimplexCount , SimplexUnit?)? , (DuplexCount , DuplexUnit?)?, AccentThreshold?)>";
            // Each PageCounts block must carry three attributes, output type, marking type and
            // media type, and each must be one of its listed tokens.
            DtdValue +=
                "<!ATTLIST PageCounts HardCopyOutputType  (Print | Copy | Scan | DigitalSend | FaxSend | FaxReceive )  #REQUIRED>";
            DtdValue +=
                "<!ATTLIST PageCounts MarkingType ( Monochrome|Color|ColorProfessional|ColorAccent|ColorProfessionalAccent" +
                "|All)  #REQUIRED>";
            DtdValue +=
                "<!ATTLIST PageCounts MediaType ( Total|Unknown|Letter|LetterR|Legal|A3|A4|A4R|A5|A5R|A6|Exec|ExecR|" +
                "B5|INTC6|ISOB5|C5|JISB4|JISB5|JISB5R|JISB6|JPOST|JPOSTD|JEXEC|RA3|SRA3|RA4|SRA4|COM10|Monarch|DL|8K|" +
                "8K_270x390|8K_260x368|16K|16K_195x270|16K_184x260|4X6|5X7|5X8|5.5X8.5|8.5X13|11x17|12X18|10X15cm|Custom|" +
                "ToCopy|ToFax|ToEmail|ToFolder|ToWorkflow|ToMixed)  #REQUIRED>";
            DtdValue += "<!ELEMENT PageUnit (#PCDATA)>";
            DtdValue += "<!ELEMENT Appliance (SerialNumber , Error?)>";
            DtdValue += "<!ELEMENT SerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT Error (ErrorCode , ErrorDescription)>";
            DtdValue += "<!ELEMENT AssetId (#PCDATA)>";
            DtdValue += "<!ELEMENT CollectProtocol (#PCDATA)>";
            // Snmp is the only accepted value for the required protocol type.
            DtdValue +=
                "<!ATTLIST CollectProtocol CollectProtocolType (Snmp) #REQUIRED >";
            DtdValue += "<!ELEMENT TotalPageCount (#PCDATA)>";
            // PageCountSource may be omitted on TotalPageCount; when given it must be one of the
            // three tokens.
            DtdValue +=
                "<!ATTLIST TotalPageCount  PageCountSource  (Unknown | PageCount | ImageCount )  #IMPLIED >";
            DtdValue += "<!ELEMENT SimplexCount (#PCDATA)>";
            DtdValue += "<!ELEMENT SimplexUnit (#PCDATA)>";
            DtdValue += "<!ELEMENT DuplexCount (#PCDATA)>";
            DtdValue += "<!ELEMENT DuplexUnit (#PCDATA)>";
            DtdValue += "<!ELEMENT TotalDuplexCount (#PCDATA)>";
            DtdValue += "<!ELEMENT TotalSimplexCount (#PCDATA)>";
            DtdValue += "<!ELEMENT AccentThreshold (#PCDATA)>";
            // Every TonerInfo child is optional, but those present must follow this order.
            DtdValue +=
                "<!ELEMENT TonerInfo (TonerLevel? , TonerLevelSecondary? , TonerLevelTertiary?, " +
                "TonerCoverage? , CartridgeManufactureDate? , CartridgeModelNumber? , CartridgeSerialNumber? , PrintHeadStatus? , InkVolumeFired? , PrintHeadStatusSecondary? , " +
                "InkVolumeFiredSecondary? , TonerControlPanelState? " +
                ", TonerControlPanelStateSecondary? , TonerControlPanelStateTertiary?, CartridgeAuthentication?)>";
            // TonerColor is required on each TonerInfo and must be one of the listed tokens.
            DtdValue +=
                "<!ATTLIST TonerInfo  TonerColor  " +
                " (Black|BlackAndYellow|Blue|BlueAndGreen|BondingAgent|Cyan|CyanAndMagenta|CyanAndMatteBlack|DarkGray" +
                "|GlossEnhancer|GlossEnhancerAndGray|Gray|GrayAndPhotoBlack|Green|LightCyan|LightCyanAndLightMagenta" +
                "|LightGray|LightGrayAndPhotoBlack|LightMagenta|Magenta|MagentaAndYellow|MatteBlack|MatteBlackAndRed" +
                "|MatteBlackAndYellow|Orange|PhotoBlack|Red|StapleCartridge|TriColor|Violet|Yellow)  #REQUIRED >";
            DtdValue += "<!ELEMENT TonerLevel (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerLevelSecondary (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerLevelTertiary (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerCoverage (#PCDATA)>";
            DtdValue += "<!ELEMENT CartridgeManufactureDate (#PCDATA)>";
            DtdValue += "<!ELEMENT CartridgeModelNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT CartridgeSerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT CartridgeAuthentication (#PCDATA)>";
            DtdValue += "<!ELEMENT PrintHeadStatus (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT Consumable (ConsumableModelNumber? , MaintenanceKit? , MaintenanceKitControlPanelState?)>";
            // Every Consumable must state its MaintenanceKitType from this list, even when all of
            // its children are omitted.
            DtdValue +=
                "<!ATTLIST Consumable  MaintenanceKitType  ( Drum|Fuser|Transfer|CleaningKit|MaintenanceKit" +
                "|BlackDrum|CyanDrum|MagentaDrum|YellowDrum|MaintenanceComboKit|RollerKit|DocumentFeederKit|PenWipe" +
                "|InkDropletCollector|CollectionUnit)  #REQUIRED >";
            DtdValue += "<!ELEMENT MaintenanceKit (#PCDATA)>";
            DtdValue += "<!ELEMENT ConsumableModelNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT MaintenanceKitControlPanelState (#PCDATA)>";
            DtdValue += "<!ELEMENT ModelName (#PCDATA)>";
            DtdValue += "<!ELEMENT ModelNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT FirmwareVersion (#PCDATA)>";
            DtdValue += "<!ELEMENT CustomerPin (#PCDATA)>";
            DtdValue += "<!ELEMENT TransactionID (#PCDATA)>";
            DtdValue += "<!ELEMENT InkVolumeFired (#PCDATA)>";
            DtdValue += "<!ELEMENT TotalDimplexCount (#PCDATA)>";
            DtdValue += "<!ELEMENT PrintHeadStatusSecondary (#PCDATA)>";
            DtdValue += "<!ELEMENT InkVolumeFiredSecondary (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerControlPanelState (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerControlPanelStateSecondary (#PCDATA)>";
            DtdValue += "<!ELEMENT TonerControlPanelStateTertiary (#PCDATA)>";
            DtdValue += "<!ELEMENT ReportedSerialNumber (#PCDATA)>";
            // EIOInfo needs all four children in this order; DeviceLog below likewise needs all
            // three of its children.
            DtdValue +=
                "<!ELEMENT EIOInfo (EIOSlot , EIOType , EIOModelName , EIOManufactureInfo)>";
            DtdValue += "<!ELEMENT EIOSlot (#PCDATA)>";
            DtdValue += "<!ELEMENT EIOType (#PCDATA)>";
            DtdValue += "<!ELEMENT EIOModelName (#PCDATA)>";
            DtdValue += "<!ELEMENT EIOManufactureInfo (#PCDATA)>";
            DtdValue += "<!ELEMENT DeviceLog (EventNumber , LogPageCount , EventCode)>";
            DtdValue += "<!ELEMENT EventNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT LogPageCount (#PCDATA)>";
            DtdValue += "<!ELEMENT EventCode (#PCDATA)>";

        }
    }
}
