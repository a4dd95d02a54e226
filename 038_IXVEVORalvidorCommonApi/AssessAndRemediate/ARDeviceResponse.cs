using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// The assessment of one device.
    /// </summary>
    public class ARDeviceResponse
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public State State { get; set; }
        public List<ARConfigItemResponse> ConfigItems { get; set; }
        public List<string> PerformanceMetrics { get; set; }
    }
}
