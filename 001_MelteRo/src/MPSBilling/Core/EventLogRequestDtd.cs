/*
 * Declares the internal DTD for an EventLogRequest message as one string that ToXmlString wraps in
 * a DOCTYPE.
 */
namespace MPSBilling.Core
{
	public sealed class EventLogRequestDtd : AbstractXmlDtd
	{
		public EventLogRequestDtd()
		{
			DocType = "EventLogRequest";

			// The root needs Appliance, CustomerPin, then exactly one ApplianceEvent or
			// DeviceEvent; ErrorCode and ErrorDescription are declared once and shared by both
			// event types.
			DtdValue = "<!ELEMENT EventLogRequest (Appliance , CustomerPin , (ApplianceEvent | DeviceEvent))>";
			DtdValue += "<!ELEMENT Appliance (SerialNumber)>";
            DtdValue += "<!ELEMENT SerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT CustomerPin (#PCDATA)>";
			DtdValue += "<!ELEMENT ApplianceEvent (ApplianceSerialNumber , ErrorCode , ErrorDescription)>";
            DtdValue += "<!ELEMENT ApplianceSerialNumber (#PCDATA)>";
            DtdValue += "<!ELEMENT ErrorCode (#PCDATA)>";
			DtdValue += "<!ELEMENT ErrorDescription (#PCDATA)>";
			DtdValue += "<!ELEMENT DeviceEvent (DeviceSerialNumber , ModelName , ErrorCode , ErrorDescription)>";
			DtdValue += "<!ELEMENT DeviceSerialNumber (#PCDATA)>";
			DtdValue += "<!ELEMENT ModelName (#PCDATA)>";
		}
	}
}
