/*
 * XML helpers for usage collection. They create the header and result document from appliance
 * serial, customer pin and transaction id, and add appliance nodes under a given element. They
 * also build an SNMP-backed IDevice for an identity and fill asset elements with its device info.
 */
using System.Xml;
using MelteRo.Steps.MpsBilling.Printers;

namespace MelteRo.Steps.MpsBilling.Core
{
    /// <summary>
    /// Appliance Helper Protocol Native C# version
    /// </summary>
    public interface IApplianceHelper
    {
        XmlDocument CreateUsageCollectionHeaderAndResultDocument(string appSerialNum, string customerPin, string transactionId);

        void CreateAssetElements_SetDeviceInfo_SNMP(UsageDeviceAccess deviceAccess, Identity deviceIdentity, XmlDocument resultXmlDocument,
            XmlElement assetElement, XmlElement resultElement, IDevice aDevice);

        IDevice CreateValidSnmpDevice(UsageDeviceAccess deviceAccess, Identity deviceIdentity, XmlElement resultElement, XmlDocument doc);

        XmlElement AddApplianceNodes(XmlElement toNode, string serialNumber, XmlDocument doc);
    }
}
