using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The result of one configuration item on a device.
    /// </summary>
    public class ConfigItemResponse
    {
        public string Name { get; set; }
        public DeviceItemOperation Operation { get; set; }
        public object Value { get; set; }
        public string ValueType { get; set; }
        public State State { get; set; }
        public ConfigItemResultDiagnostic Diagnostic { get; set; }
    }
}
