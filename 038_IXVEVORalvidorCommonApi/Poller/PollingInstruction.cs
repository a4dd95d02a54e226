using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// How and how often to poll a set of devices.
    /// </summary>
    public class PollingInstruction
    {
        public PollingInstructionType PollingInstructionType { get; set; }
        public int IntervalInSeconds { get; set; }
        public Dictionary<string, string> CorrelationData { get; set; }
        public JObject PollingData { get; set; }
    }
}
