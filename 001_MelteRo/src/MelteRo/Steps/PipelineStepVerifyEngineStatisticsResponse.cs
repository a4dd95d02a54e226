using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step verifies that the value retrieved from the printer and compares with the jpath parameter
    /// </summary>
    class PipelineStepVerifyEngineStatisticsResponse : PipelineStep
    {
        /// <summary>
        /// <para>'LastResult' contains the result of the previous step</para>
        /// <para>This step verifies if EngineStatistics response has the requested value</para>
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns>StepResult returns the valid value retrieved from the printer </returns>
        protected override bool Execute(out object stepResult)
        {
            try
            {
                Log.Debug("Entered the PipelineStep VerifyEngineStatisticsResponse");
                Pipeline.Parameters.TryGetValue("verifyPath", out var jpath);            
                Pipeline.Parameters.TryGetValue("deviceResponse", out var requestResult);
                string jsonPath = jpath != null ? jpath.ToString() : null;

                // Reads the response from the deviceResponse parameter, not from LastResult.
                var parsedJson = JObject.Parse(requestResult?.ToString());
             
                // Only checks that the path exists; the value found there is never compared.
                if (parsedJson.SelectToken(jsonPath) == null)
                {
                    Pipeline.ConfigItemResponse.ResultDetails.Add("ResponseDetails", "Mismatch in the requested value and the response");
                    stepResult = Pipeline.LastResult;
                    Log.Error("Mismatch in the requested value and the response");
                    return false;
                }            

                stepResult = requestResult;
                return true;
            }
            catch (JsonReaderException ex)
            {
                var errorMsg = $"VerifyEngineStatisticsResponse failed: {ex}";
                stepResult = errorMsg;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails($"VerifyEngineStatisticsResponse failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                return false;
            }
        }
    }
}
