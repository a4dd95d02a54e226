using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Identity fields read from a device: MAC address, model name and serial number.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class InternalDeviceInformation
    {
        public string MacAddress { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }
    }
}
