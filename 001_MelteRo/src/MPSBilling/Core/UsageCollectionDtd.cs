/*
 * Builds, in its constructor, the document type name and the DTD text for a UsageCollection XML
 * document, and stores both in the DocType and DtdValue members it inherits from AbstractXmlDtd.
 * The DTD defines a UsageCollection as one Appliance, a CustomerPin, a TransactionID and any
 * number of Asset elements. Each Asset carries identity fields and a Result that holds either
 * Usage data or an AssetError, followed by optional warnings. Usage groups toner, consumable, page
 * count, expansion card and device log records, and enumerated attributes limit the allowed
 * colours, media and kit types.
 */
namespace MPSBilling.Core {
	/// <summary>
	/// This class contains implementation for UsageCollection Xml dtd. 
	/// </summary>
	public sealed class UsageCollectionDtd : AbstractXmlDtd {
		// constructor 
		public UsageCollectionDtd() {
			// The root element name; it matches the first ELEMENT declaration below, because a
			// DTD's document type must name the root element of the instance.
			DocType = "UsageCollection";
			// Each later line appends one declaration with no separator between them. XML DTD
			// syntax needs none, so the result is one long valid string. Order does not matter in
			// a DTD, which is why children such as ErrorCode can be declared before AssetError,
			// which uses them.
			DtdValue = "<!ELEMENT UsageCollection (Appliance , CustomerPin , TransactionID , Asset*)>";
			// xmlns is an enumerated attribute whose only allowed value is UsageCollection, and
			// #REQUIRED makes validation fail on a root element that lacks it.
			DtdValue = DtdValue + "  <!ATTLIST UsageCollection xmlns (UsageCollection) #REQUIRED >";
			// The children must appear in exactly this order. The ? marks ReportedSerialNumber,
			// ModelNumber and FirmwareVersion as optional; every other child is required exactly
			// once.
			DtdValue = DtdValue + "<!ELEMENT Asset (AssetSerialNumber , AssetId , CollectProtocol, ReportedSerialNumber? , ModelName , ModelNumber? , FirmwareVersion? , Result)>";
			DtdValue = DtdValue + "<!ELEMENT AssetSerialNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ErrorCode (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ErrorDescription (#PCDATA)>";
			// A Result holds exactly one of Usage or AssetError, then zero or more AssetWarning
			// elements, so one asset cannot report both usage and an error.
			DtdValue = DtdValue + "<!ELEMENT Result ((Usage | AssetError) , AssetWarning*)>";   
			// Every group here is starred, so an empty Usage element is valid.
			DtdValue = DtdValue + "<!ELEMENT Usage (TonerInfo* , Consumable* , PageCounts* , EIOInfo* , DeviceLog*)>";
			DtdValue = DtdValue + "<!ELEMENT AssetError (ErrorCode , ErrorDescription)>";
			DtdValue = DtdValue + "<!ELEMENT AssetWarning (ErrorCode , ErrorDescription)>"; 
			// A unit may only appear right after its count. For example, SimplexUnit without
			// SimplexCount fails validation, while SimplexCount on its own passes.
			DtdValue = DtdValue +
					   "<!ELEMENT PageCounts (TotalPageCount? , TotalDuplexCount? , TotalSimplexCount? , TotalDimplexCount? , (SimplexCount , SimplexUnit?)? , (DuplexCount , DuplexUnit?)?, AccentThreshold?)>";
			// Because of the three #REQUIRED attributes here and in the next two declarations,
			// every PageCounts element must state an output type, a marking type and a media type.
			// A value outside the listed names fails validation.
			DtdValue = DtdValue +
					   "<!ATTLIST PageCounts HardCopyOutputType  (Print | Copy | Scan | DigitalSend | FaxSend | FaxReceive )  #REQUIRED>";
			DtdValue = DtdValue +
					   "<!ATTLIST PageCounts MarkingType ( Monochrome|Color|ColorProfessional|ColorAccent|ColorProfessionalAccent|All)  #REQUIRED>";
			DtdValue = DtdValue +
					   "<!ATTLIST PageCounts MediaType ( Total|Unknown|Letter|LetterR|Legal|A3|A4|A4R|A5|A5R|A6|Exec|ExecR|B5|INTC6|ISOB5|C5|JISB4|JISB5|JISB5R|JISB6|JPOST|JPOSTD|JEXEC|RA3|SRA3|RA4|SRA4|COM10|Monarch|DL|8K|8K_270x390|8K_260x368|16K|16K_195x270|16K_184x260|4X6|5X7|5X8|5.5X8.5|8.5X13|11x17|12X18|10X15cm|Custom|ToCopy|ToFax|ToEmail|ToFolder|ToWorkflow|ToMixed)  #REQUIRED>";
			DtdValue = DtdValue + "<!ELEMENT PageUnit (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT Appliance (SerialNumber , Error?)>";
			DtdValue = DtdValue + "<!ELEMENT SerialNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT Error (ErrorCode , ErrorDescription)>";
			DtdValue = DtdValue + "<!ELEMENT AssetId (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CollectProtocol (#PCDATA)>";
			// Snmp is the only permitted value, so validation rejects a CollectProtocol element
			// that names any other collector type.
			DtdValue = DtdValue + "<!ATTLIST CollectProtocol CollectProtocolType (Snmp) #REQUIRED >";
			DtdValue = DtdValue + "<!ELEMENT TotalPageCount (#PCDATA)>";
			// #IMPLIED lets TotalPageCount leave out PageCountSource; when the attribute is
			// present, it must be one of the three listed names.
			DtdValue = DtdValue +
					   "<!ATTLIST TotalPageCount  PageCountSource  (Unknown | PageCount | ImageCount )  #IMPLIED >";
			DtdValue = DtdValue + "<!ELEMENT SimplexCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT SimplexUnit (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT DuplexCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT DuplexUnit (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TotalDuplexCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TotalSimplexCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT AccentThreshold (#PCDATA)>";
			// All fifteen children are optional, but because they form a sequence, any that do
			// appear must keep this order.
			DtdValue = DtdValue +
					   "<!ELEMENT TonerInfo (TonerLevel? , TonerLevelSecondary? , TonerLevelTertiary?, TonerCoverage? , CartridgeManufactureDate? , CartridgeModelNumber? , CartridgeSerialNumber? , PrintHeadStatus? , InkVolumeFired? , PrintHeadStatusSecondary? , InkVolumeFiredSecondary? , TonerControlPanelState? , TonerControlPanelStateSecondary? , TonerControlPanelStateTertiary?, CartridgeAuthentication?)>";
			// TonerColor is required on every TonerInfo and must match one of the listed names
			// exactly, since enumerated attribute values are case sensitive.
			DtdValue = DtdValue +
					   "<!ATTLIST TonerInfo  TonerColor  (Black|BlackAndYellow|Blue|BlueAndGreen|BondingAgent|Cyan|CyanAndMagenta|CyanAndMatteBlack|DarkGray|GlossEnhancer|GlossEnhancerAndGray|Gray|GrayAndPhotoBlack|Green|LightCyan|LightCyanAndLightMagenta|LightGray|LightGrayAndPhotoBlack|LightMagenta|Magenta|MagentaAndYellow|MatteBlack|MatteBlackAndRed|MatteBlackAndYellow|Orange|PhotoBlack|Red|StapleCartridge|TriColor|Violet|Yellow)  #REQUIRED >";
			DtdValue = DtdValue + "<!ELEMENT TonerLevel (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerLevelSecondary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerLevelTertiary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerCoverage (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CartridgeManufactureDate (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CartridgeModelNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CartridgeSerialNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CartridgeAuthentication (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT PrintHeadStatus (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT Consumable (ConsumableModelNumber? , MaintenanceKit? , MaintenanceKitControlPanelState?)>";
			// Every Consumable must name its kit type from this list.
			DtdValue = DtdValue + "<!ATTLIST Consumable  MaintenanceKitType  ( Drum|Fuser|Transfer|CleaningKit|MaintenanceKit|BlackDrum|CyanDrum|MagentaDrum|YellowDrum|MaintenanceComboKit|RollerKit|DocumentFeederKit|PenWipe|InkDropletCollector|CollectionUnit)  #REQUIRED >";
			DtdValue = DtdValue + "<!ELEMENT MaintenanceKit (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ConsumableModelNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT MaintenanceKitControlPanelState (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ModelName (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ModelNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT FirmwareVersion (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT CustomerPin (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TransactionID (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT InkVolumeFired (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TotalDimplexCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT PrintHeadStatusSecondary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT InkVolumeFiredSecondary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerControlPanelState (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerControlPanelStateSecondary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT TonerControlPanelStateTertiary (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT ReportedSerialNumber (#PCDATA)>";
			// Unlike TonerInfo, every EIOInfo child is required, and the children must appear in
			// this order; the same holds for DeviceLog below.
			DtdValue = DtdValue + "<!ELEMENT EIOInfo (EIOSlot , EIOType , EIOModelName , EIOManufactureInfo)>";
			DtdValue = DtdValue + "<!ELEMENT EIOSlot (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT EIOType (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT EIOModelName (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT EIOManufactureInfo (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT DeviceLog (EventNumber , LogPageCount , EventCode)>";
			DtdValue = DtdValue + "<!ELEMENT EventNumber (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT LogPageCount (#PCDATA)>";
			DtdValue = DtdValue + "<!ELEMENT EventCode (#PCDATA)>";
		}
	}
}
