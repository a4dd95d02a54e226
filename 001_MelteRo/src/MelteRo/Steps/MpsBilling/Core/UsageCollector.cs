/*
 * Collects device usage as an XML string. Usage stores the identity, builds a fresh result
 * document through the appliance helper and adds an asset element under its root. It then asks the
 * creator for a protocol matching the request type, which writes into that element. Each call
 * replaces the shared _deviceIdentity and _resultXmlDocument fields.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class UsageCollector : UsageCollectorShare, IUsageCollector
    {
        private readonly IUsageProtocolCollectorCreator _protocolCollectorCreator;
        private Identity _deviceIdentity;
        public UsageCollector(IUsageProtocolCollectorCreator usageProtocolCollectorCreator)
            : this(new ApplianceHelper(), usageProtocolCollectorCreator)
        {
        }
        public UsageCollector(IApplianceHelper applianceHelper, IUsageProtocolCollectorCreator usageProtocolCollectorCreator)
            : base(applianceHelper)
        {
            _protocolCollectorCreator = usageProtocolCollectorCreator;
        }

        public string Usage(UsageDeviceAccess deviceAccess, string transactionId, RequestType requestType, Identity deviceIdentify)
        {

            EapNetworkLib.EapLog.EapMpsBillingLog.Debug(string.Format(
                    "src=UsageCollector, method=Usage, address={0}, message=Starting, model={1}, requestType={2}",
                     deviceAccess?.Address?.HostAddress, deviceAccess?.ModelName, requestType));
            _deviceIdentity = deviceIdentify;
            // Both header arguments are passed ApplianceDefs.kBOGUS_DATA, so only the transaction
            // id varies between calls.
            _resultXmlDocument = ItsApplianceHelper.CreateUsageCollectionHeaderAndResultDocument(ApplianceDefs.kBOGUS_DATA, ApplianceDefs.kBOGUS_DATA, transactionId);
            var resultCollectionElement = _resultXmlDocument.DocumentElement;
            var assetElement = _resultXmlDocument.CreateElement(ApplianceDefs.kASSET_ELEMENT);
            // If the document has no root, the asset element stays detached and the protocol's
            // output is left out of the returned XML.
            resultCollectionElement?.AppendChild(assetElement);
            // For request types the creator does not handle, DefaultUsageProtocol writes nothing,
            // so only the header and an empty asset element come back.
            _protocolCollectorCreator.Create(requestType, ItsApplianceHelper, deviceAccess, _deviceIdentity).GetUsage(_resultXmlDocument, assetElement);
            return _resultXmlDocument.InnerXml;
        }
    }
}
