/*
 * Builds a supplies telemetry object from the pipeline's JSON parameters. Product status, system
 * identity and product config are merged at the top level, while public supplies and lifetime
 * counters are nested under their own property names. The result is wrapped as
 * Supplies.TelemetryData and parsed back from text, so the step returns a JSON object rather than
 * a string. The parameters it uses must be present and must hold JSON object text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    class PipelineStepDeviceUsageCountersCdm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("productStatus", out object productStatus);
            Pipeline.Parameters.TryGetValue("suppliesPublic", out object suppliesPublic);
            Pipeline.Parameters.TryGetValue("suppliesPrivate", out object suppliesPrivate);
            Pipeline.Parameters.TryGetValue("systemIdentity", out object systemIdentity);
            Pipeline.Parameters.TryGetValue("productConfig", out object productConfig);
            Pipeline.Parameters.TryGetValue("lifetimeCounters", out object lifetimeCounters);

            var suppliesJSON = JObject.Parse(lifetimeCounters.ToString());
            var modSuppliesPublicJObj = new { SuppliesPublic = JObject.Parse(suppliesPublic.ToString()) };
            var finalSupplies = new { LifetimeCounters = suppliesJSON };

            // The anonymous wrappers turn each parsed object into one named property. For example,
            // {"a":1} becomes {"SuppliesPublic":{"a":1}}.
            var suppliesPublicJObj = JObject.FromObject(modSuppliesPublicJObj);
            var lifetimeCountersJObj = JObject.FromObject(finalSupplies);

            var inputJSONToParse = new JObject();
            inputJSONToParse.Merge(JObject.Parse(productStatus.ToString()));
            inputJSONToParse.Merge(JObject.Parse(systemIdentity.ToString()));
            inputJSONToParse.Merge(JObject.Parse(productConfig.ToString()));
            inputJSONToParse.Merge(JObject.Parse(suppliesPublicJObj.ToString()));
            inputJSONToParse.Merge(JObject.Parse(lifetimeCountersJObj.ToString()));
            var inputJObj = JObject.FromObject(new { Supplies = new { TelemetryData = inputJSONToParse } });
            var strTouse = inputJObj.ToString();
            // DeserializeObject with no target type yields a token tree for this object text, so
            // callers receive parsed JSON instead of a string.
            stepResult = JsonConvert.DeserializeObject(strTouse);
            return true;
        }
    }
}
