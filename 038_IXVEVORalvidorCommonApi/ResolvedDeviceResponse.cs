using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The state of a device after its address was resolved, with the results of its items.
    /// </summary>
    public class ResolvedDeviceResponse
    {
        public DeviceResultState DeviceResultState { get; set; }
        public List<DeviceItemResponse> DeviceItemResponses { get; set; } = new List<DeviceItemResponse>();
    }
}
