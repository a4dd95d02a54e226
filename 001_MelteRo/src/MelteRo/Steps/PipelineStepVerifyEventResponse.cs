using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step verifies that the value retrieved from the printer is as per the requested Event
    /// </summary>
    class PipelineStepVerifyEventResponse : PipelineStep
    {
        /// <summary>
        /// <para>'LastResult' contains the result of the previous step</para>
        /// <para>'Operand' is the requested eventCategory value</para>
        /// <para>This step verifies if we requested EntityEventHistory and the response has EntityEventHistory value</para>
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns>StepResult returns the valid value retrieved from the printer </returns>
        protected override bool Execute(out object stepResult)
        {
            // Operand is the expected eventCategory. Every token found at verifyPath must equal it
            // exactly.
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var logMsg = string.Format($"PipelineStep VerifyEventResponse operand is null. Input Validation failed.");
                Log.Error(logMsg);
                AddResultDetails(logMsg);
                return false;
            }

            try
            {
                Log.Debug("Entered the PipelineStep VerifyEventResponse");                          
                Pipeline.Parameters.TryGetValue("verifyPath", out var jpath);
                Pipeline.Parameters.TryGetValue("deviceResponse", out var requestResult);
                string jsonPath = jpath != null ? jpath.ToString() : null;
                string deviceResponse = requestResult != null ? requestResult.ToString() : null; 

                // A missing deviceResponse parameter passes null to Parse, which does not throw
                // JsonReaderException and so is not caught here.
                var parsedJson = JObject.Parse(deviceResponse?.ToString());            

                // When no tokens match the path, the check fails.
                bool tokenFound = false;
                foreach (var jToken in parsedJson.SelectTokens(jsonPath))
                {
                    tokenFound = true;
                    if (!jToken.ToString().Equals(Operand))
                    {
                        // Dictionary.Add throws if "ResponseDetails" is already present in the
                        // details.
                        Pipeline.ConfigItemResponse.ResultDetails.Add("ResponseDetails", "Mismatch in the requested eventCategory value '" + Operand + "' and the response");                    
                        stepResult = Pipeline.LastResult;
                        Log.Error("Mismatch in the requested eventCategory value '" + Operand + "' and the response '" + deviceResponse + "'");
                        return false;
                    }
                }
                if (!tokenFound)
                {
                    var missingMsg = "No eventCategory value found in the response for the requested value '" + Operand + "'";
                    stepResult = Pipeline.LastResult;
                    Log.Error(missingMsg);
                    AddResultDetails(missingMsg);
                    return false;
                }
                stepResult = requestResult;
                return true;
            }
            catch (JsonReaderException ex)
            {
                var errorMsg = $"VerifyEventResponse failed: {ex}";
                stepResult = errorMsg;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails($"VerifyEventResponse failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                    return false;
            }
        }
    }
}
