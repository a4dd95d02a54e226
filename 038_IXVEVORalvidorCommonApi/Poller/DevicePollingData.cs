using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// What to poll on which devices.
    /// </summary>
    public class DevicePollingData
    {
        public long DevicePollingWorkId { get; set; }
        public List<long> DeviceIds { get; set; }
        public List<ConfigItem> ConfigItems { get; set; }
    }
}
