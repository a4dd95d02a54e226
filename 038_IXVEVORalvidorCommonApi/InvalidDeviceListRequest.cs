using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work telling the connector about invalid devices.
    /// </summary>
    public class InvalidDeviceListRequest
    {
        public IEnumerable<ProxyInvalidDevice> InvalidDeviceList { get; set; }
    }
}
