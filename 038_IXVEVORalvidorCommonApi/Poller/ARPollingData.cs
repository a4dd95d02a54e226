using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// What to assess, and maybe remediate, on which devices.
    /// </summary>
    public class ARPollingData
    {
        public long DevicePollingWorkId { get; set; }
        public AROperationType OperationType { get; set; }
        public List<long> DeviceIds { get; set; }
        public List<AssessAndRemediate.ARConfigItem> ConfigItems { get; set; }
        public List<string> GetOnlyConfigItems { get; set; }
        public List<string> SetOnlyConfigItems { get; set; }
        public Dictionary<string, string> AssessAndRemediateConfigItemMap { get; set; }

        /// <summary>
        /// Whether there is any item to assess.
        /// </summary>
        public bool HasConfigItems()
        {
            return this.ConfigItems != null && this.ConfigItems.Count > 0;
        }
    }
}
