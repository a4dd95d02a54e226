/*
 * Builds the DTD for an EventLogRequest document by concatenating element declarations into the
 * inherited DtdValue. The request names the appliance serial and the customer pin, then carries
 * exactly one event.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    sealed public class EventLogRequestDtd : AbstractXmlDtd
    {
        public EventLogRequestDtd()
        {
            DocType = "EventLogRequest";
            // The root requires Appliance, then CustomerPin, then either an appliance event or a
            // device event, never both.
            DtdValue =
                "<!ELEMENT EventLogRequest (Appliance , CustomerPin , " +
                "(ApplianceEvent | DeviceEvent))>";
            DtdValue +=
                "<!ELEMENT Appliance (SerialNumber)>";
            DtdValue +=
                "<!ELEMENT SerialNumber (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT CustomerPin (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT ApplianceEvent (ApplianceSerialNumber , ErrorCode , ErrorDescription)>";
            DtdValue +=
                "<!ELEMENT ApplianceSerialNumber (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT ErrorCode (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT ErrorDescription (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT DeviceEvent (DeviceSerialNumber , ModelName , ErrorCode , ErrorDescription)>";
            DtdValue +=
                "<!ELEMENT DeviceSerialNumber (#PCDATA)>";
            DtdValue +=
                "<!ELEMENT ModelName (#PCDATA)>";
        }
    }
}
