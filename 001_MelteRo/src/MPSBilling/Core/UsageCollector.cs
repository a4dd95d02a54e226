/*
 * Collects usage data for one device and returns it as UsageCollection XML text. Usage builds the
 * header document through the appliance helper and appends an empty Asset element under the root.
 * It then asks the injected creator for the protocol collector that matches the request type, and
 * that collector fills in the asset in place. Failures are logged and rethrown, except that SNMP
 * read authentication errors are turned into network timeout exceptions.
 */
using System;
using System.Security.AccessControl;
using System.Xml;
using EapNetworkLib;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
    /// <summary>
    /// Names for the usage collection request, response and DTD file; as static readonly fields
    /// they are read without creating an instance.
    /// </summary>
    public struct UsageCollectorDefsFields
    {
        public static readonly string KReqName = "GetUsageCollectionResponse";
        public static readonly string KRespName = "UsageCollection";
        public static readonly string KRespDtd = "UsageCollection.dtd";
    }

    public class UsageCollector : UsageCollectorShare
    {
        private readonly IUsageProtocolCollectorCreator _protocolCollectorCreator;

        /// <summary>
        /// Supplies a default ApplianceHelper; the second constructor lets the caller pass in its
        /// own helper.
        /// </summary>
        public UsageCollector(IUsageProtocolCollectorCreator usageProtocolCollectorCreator)
            : this(new ApplianceHelper(), usageProtocolCollectorCreator)
        {
        }

        public UsageCollector(IApplianceHelper applianceHelper, IUsageProtocolCollectorCreator usageProtocolCollectorCreator)
            : base(applianceHelper)
        {
            _protocolCollectorCreator = usageProtocolCollectorCreator;
        }

        public string Usage(UsageDeviceAccess deviceAccess, string transactionId, RequestType requestType)
        {
            EapNetworkLib.EapLog.EapMPSBillingLog.Debug("UsageCollector start - " + deviceAccess.Address + ", model: " + deviceAccess.ModelName + ", requestType: " + requestType);
            try
            {
                // Both header values before the transaction id are set to kBOGUS_DATA; only the
                // transaction id comes from the caller.
                _resultXmlDocument = ItsApplianceHelper.CreateUsageCollectionHeaderAndResultDocument(ApplianceDefs.kBOGUS_DATA, ApplianceDefs.kBOGUS_DATA, transactionId);
                XmlElement resultUsage = _resultXmlDocument.DocumentElement;
                XmlElement asset = _resultXmlDocument.CreateElement(ApplianceDefs.kASSET_ELEMENT);
                resultUsage.AppendChild(asset);
                // The collector writes into the shared _resultXmlDocument through the asset
                // element. The asset must therefore be appended before this call, or its output
                // would not appear in InnerXml.
                _protocolCollectorCreator.Create(requestType, ItsApplianceHelper, deviceAccess).GetUsage(_resultXmlDocument, asset);

                return _resultXmlDocument.InnerXml;
            }
            catch (SnmpReadAuthenticationException e)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("UsageCollector - Model Name is already resolved before this step so SNMP credential must have worked." +
                                           "This should really be a network timeout. error:  " + e.Message);
                // The original exception is not attached as an inner exception, so only the log
                // line above keeps its message.
                throw new EapNetworkTimeoutException("Converting SnmpReadAuthentication to NetworkTimeout Exception");
            }
            catch (SnmpSettingException e)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("UsageCollector - Snmp Setting error:  " + e.Message);
                throw;
            }
            catch (EapNetworkTimeoutException e)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("UsageCollector - Network Timeout error:  " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                EapNetworkLib.EapLog.EapMPSBillingLog.Error("UsageCollector - Usage Unexpected error:  " + e.Message);
                throw;
            }
        }
    }
}
