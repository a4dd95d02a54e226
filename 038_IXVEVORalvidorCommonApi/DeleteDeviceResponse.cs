using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Tells the cloud which devices to delete.
    /// </summary>
    public class DeleteDeviceResponse
    {
        public List<long> DeviceIdsToDelete { get; set; }
    }
}
