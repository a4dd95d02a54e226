using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work telling the connector about devices the cloud added or changed.
    /// </summary>
    public class ChangedDeviceListRequest
    {
        public IList<ChangedDeviceRequest> DeviceList { get; set; }
    }
}
