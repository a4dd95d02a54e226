using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Pairs a device request with its OcvStatus.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class InternalDeviceRequest
    {
        public DeviceRequest DeviceRequest { get; set; }

        public OcvStatus OcvStatus { get; set; }
    }
}
