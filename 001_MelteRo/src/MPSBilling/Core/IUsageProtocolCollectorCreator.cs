/*
 * Declares a factory that returns a usage collector for a request type, helper and device access.
 */
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
  public interface IUsageProtocolCollectorCreator
  {
    IUsageProtocol Create(RequestType requestType, IApplianceHelper applianceHelper,
						  UsageDeviceAccess deviceAccess);
  }
}
