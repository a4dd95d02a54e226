/*
 * Chooses the usage collector for a request type. Snmp, Ledm and Ws each get their own bucket,
 * built from the helper and the device access settings; any other value gets DefaultUsageProtocol.
 */
using MPSBilling.Printers.Common;
using MPSBilling.Protocols;

namespace MPSBilling.Core
{
    public class UsageProtocolCollectorCreator : IUsageProtocolCollectorCreator
    {
        public IUsageProtocol Create(RequestType requestType, IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess)
        {
            IUsageProtocol usageCollector;
            switch (requestType)
            {
                case RequestType.Snmp:
                    usageCollector = new SnmpBucket(applianceHelper, deviceAccess);
                    break;
                case RequestType.Ledm:
                    usageCollector = new LedmBucket(applianceHelper, deviceAccess);
                    break;
                case RequestType.Ws:
                    usageCollector = new WsBucket(applianceHelper, deviceAccess);
                    break;
                default:
                    usageCollector = new DefaultUsageProtocol();
                    break;
            }

            return usageCollector;
        }
    }

    public class DefaultUsageProtocol : IUsageProtocol
    {
        /// <summary>
        /// Does nothing. An unrecognised request type therefore leaves the asset element as the
        /// caller created it and raises no error.
        /// </summary>
        public void GetUsage(System.Xml.XmlDocument results, System.Xml.XmlElement assetElement)
        {
        }
    }
}
