using Newtonsoft.Json;
namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step for SNMP v1/v2 configuration over CDM.
    /// </summary>
    internal class PipelineStepSnmpV1V2Cdm : PipelineStep
    {
    }
}
