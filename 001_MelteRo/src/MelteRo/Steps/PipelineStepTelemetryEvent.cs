/*
 * Wraps the previous step's result as a legacy telemetry event. CRLF pairs are removed and the
 * text is Base64-encoded from UTF-8. The event is then serialized to JSON, with the step's Operand
 * as its category and the optional DetailsContentType parameter.
 */
using IXVEVO.JamServices.Libraries.Wpp;
using Newtonsoft.Json;
using System;
using System.Text;

namespace MelteRo.Steps
{
    class PipelineStepTelemetryEvent : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            // LastResult must be non-null, because ToString is called on it directly.
            var rawLogData = (Pipeline.LastResult.ToString());
            Object detailsContentType;
            Pipeline.Parameters.TryGetValue("DetailsContentType", out detailsContentType);
            var base64EventDetails = Convert.ToBase64String(Encoding.UTF8.GetBytes(rawLogData.Replace("\r\n", "")));

            var parsedObj = JsonConvert.SerializeObject(new Events.EventsLegacy()
            {
                EventCategory = Operand,
                DetailContentType = detailsContentType?.ToString(),
                EventDetails = base64EventDetails
            });

            stepResult = parsedObj;
            return true;
        }
    }
}
