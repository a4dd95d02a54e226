using MelteRo.Steps.MpsBilling.Printers;
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Core
{
    /// <summary>
    /// Usage Collector Protocol Native C# version
    /// </summary>
    public interface IUsageCollector 
    {
        /// <summary>
        /// requestType picks the protocol used to collect usage.
        /// </summary>
        string Usage(UsageDeviceAccess deviceAccess, string transactionId, RequestType requestType, Identity deviceIdentify);
    }
}
