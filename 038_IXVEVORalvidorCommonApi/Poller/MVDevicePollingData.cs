using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// What to poll on devices of other vendors.
    /// </summary>
    public class MVDevicePollingData
    {
        public long MVDevicePollingWorkId { get; set; }
        public List<ConfigItem> ConfigItems { get; set; }
        public List<MVDevicePollingRequestData> MVDevicePollingRequests { get; set; }
    }
}
