/*
 * Extracts one value from the JSON object held in the pipeline's last result, using the step's
 * Operand as the path given to SelectToken. A parse failure marks the pipeline Failed with
 * InvalidJsonFormat, records the message and returns false with an empty result. Other exceptions
 * are recorded and rethrown.
 */
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepFieldValueFromJSONString : PipelineStep
    {
        protected override bool Execute(out Object stepResult)
        {
            JToken token;
            try
            {
                token = JObject.Parse(Pipeline.LastResult.ToString()).SelectToken(Operand);
            }
            catch (JsonReaderException ex)
            {
                var message = string.Format(
                    "Invalid JsonFormat. Unable to parse the string -{0} in PipelineStepFieldValueFromJSONString PipelineStep {1} : {2}", Pipeline.LastResult.ToString(),
                    Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                Log.Error(message);
                stepResult = "";
                AddResultDetails(message);
                return false;
            }
            catch (Exception ex)
            {
                AddingExceptionToResultDetails(ex);
                Log.Error("The details of error occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                stepResult = "";
                throw ex;
            }
            // A path that matches nothing gives an empty string rather than null, and the step
            // still succeeds. For example, Operand "a.b" on {"a":{}} returns "".
            if (token == null)
                stepResult = string.Empty;
            else
                stepResult = token.ToString();
            return true;
        }
    }
}
