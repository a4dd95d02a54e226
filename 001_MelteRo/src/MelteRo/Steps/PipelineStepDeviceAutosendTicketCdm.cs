/*
 * Combines several JSON telemetry parameters of the pipeline into one document under a
 * TelemetryData root and returns it as an indented JSON string. Each parameter is parsed from its
 * string form and merged in a fixed order, with the lifetime counters nested under a
 * LifetimeCounters property. All five parameters must be present and must hold JSON object text.
 */
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepDeviceAutosendTicketCdm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("productStatus", out object productStatus);
            Pipeline.Parameters.TryGetValue("eventLog", out object eventLog);
            Pipeline.Parameters.TryGetValue("systemIdentity", out object systemIdentity);
            Pipeline.Parameters.TryGetValue("productConfig", out object productConfig);
            Pipeline.Parameters.TryGetValue("lifetimeCounters", out object lifetimeCounters);

            JObject lifetimeCountersJObj = JObject.FromObject(new { LifetimeCounters = JObject.Parse(lifetimeCounters.ToString()) });

            var inputJSONToParse = new JObject();
            // Merge joins nested objects recursively, and a scalar that appears in two sources
            // takes the value from the later one, so the merge order decides conflicts.
            inputJSONToParse.Merge(JObject.Parse(productStatus.ToString()));
            inputJSONToParse.Merge(JObject.Parse(systemIdentity.ToString()));
            inputJSONToParse.Merge(JObject.Parse(productConfig.ToString()));
            inputJSONToParse.Merge(JObject.Parse(eventLog.ToString()));
            inputJSONToParse.Merge(lifetimeCountersJObj);
            JObject inputJObj = JObject.FromObject(new { TelemetryData = inputJSONToParse });

            var strTouse = inputJObj.ToString();

            stepResult = strTouse;
            return true;
        }
    }
}
