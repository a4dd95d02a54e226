/*
 * Maps a RequestType to the IUsageProtocol that collects usage for it. Every branch builds a new
 * object, so Create never returns null.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Core
{
    public class UsageProtocolCollectorCreator : IUsageProtocolCollectorCreator
    {
        public IUsageProtocol Create(RequestType requestType, IApplianceHelper applianceHelper, UsageDeviceAccess deviceAccess, Identity deviceIdentity)
        {
            IUsageProtocol usageProtocol;
            switch (requestType)
            {
                case RequestType.Snmp:
                    // Only the SNMP protocol receives the appliance helper.
                    usageProtocol = new SnmpBucket(applianceHelper, deviceAccess, deviceIdentity);
                    break;
                case RequestType.Ledm:
                    // LEDM and WS are given null as their third argument.
                    usageProtocol = new LedmBucket(deviceAccess, deviceIdentity, null);
                    break;
                case RequestType.Ws:
                    usageProtocol = new WsBucket(deviceAccess, deviceIdentity, null);
                    break;
                default:
                    // Any other request type falls back to DefaultUsageProtocol, whose GetUsage
                    // adds nothing to the result.
                    usageProtocol = new DefaultUsageProtocol();
                    break;
            }
            return usageProtocol;
        }
    }
}
