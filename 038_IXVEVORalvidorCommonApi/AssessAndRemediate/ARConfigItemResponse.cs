using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// The assessment of one item.
    /// </summary>
    public class ARConfigItemResponse
    {
        public string Name { get; set; }
        public DeviceItemOperation Operation { get; set; }
        public object Value { get; set; }
        public string ValueType { get; set; }
        public State State { get; set; }
        public ConfigItemResultDiagnostic Diagnostic { get; set; }
        public ComplianceDetails ComplianceDetails { get; set; }
    }
}
