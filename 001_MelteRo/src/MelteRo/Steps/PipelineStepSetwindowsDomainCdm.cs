/*
 * Rewrites the Windows sign-in settings JSON in Pipeline.LastResult and returns the edited
 * document as text. trustedDomains receives the "|"-separated entries of valueToSet, and
 * defaultDomain receives the first entry. The step also sets the jsonPath parameter to "$", the
 * JSONPath root, which is the key VerifyMethodForCloud reads its path from. Null input, invalid
 * JSON or a missing defaultDomain fail the step with InvalidInput.
 */
using System;
using System.Linq;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    class PipelineStepSetwindowsDomainCdm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            JToken rs = null;
            JObject parsedValue;
            try
            {

                string[] values = null;
                object valueToSet;
                this.Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);
                if (valueToSet != null)
                {
                    values = valueToSet.ToString().Split('|');
                }
                else
                {
                    stepResult = "ERROR_NULL_INPUT";
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    string errorMessage = string.Format("ValueToSet is null. Input Validation failed.");
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    return false;
                }

                string TrustedActiveDomainPath = "windowsSignInConfig.trustedDomains[*]";
                rs = JObject.Parse(this.Pipeline.LastResult?.ToString());
                JArray jsonArray = new JArray();
                // Trimming "[*]" selects the trustedDomains array itself, so the whole array is
                // swapped for the new one. With "[*]" left in, each element would instead be
                // replaced by the full array. A document without trustedDomains is left unchanged
                // here.
                var path = TrustedActiveDomainPath.TrimEnd('[', '*', ']');
                // Split never yields null items, so every entry is kept, including empty ones:
                // "corp||lab" gives ["corp","","lab"].
                values.ToList().ForEach(item =>
                {
                    if (!(item is null))
                        jsonArray.Add(item);
                });
                foreach (var val in rs.SelectTokens(path))
                {
                    val.Replace(jsonArray);
                }

                // For example, "corp|lab" makes trustedDomains ["corp","lab"] and defaultDomain
                // "corp".
                var defaultDomain = values[0];
                // Fails the step if defaultDomain is absent from the read configuration.
                JToken defaultDomainToken = rs.SelectToken("windowsSignInConfig.defaultDomain");
                if (defaultDomainToken == null)
                {
                    stepResult = "";
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    string missingMessage = "windowsSignInConfig.defaultDomain is missing from the read configuration.";
                    PipelineStep.Log.Error(missingMessage);
                    AddResultDetails(missingMessage);
                    return false;
                }
                defaultDomainToken.Replace(defaultDomain);
                this.Pipeline.Parameters["jsonPath"] = "$";
                

            }
            catch (JsonException jsonException)
            {
                stepResult = "";
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                PipelineStep.Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", jsonException));
                AddResultDetails(jsonException.Message);
                return false;
            }
            // The edited token is printed, parsed again and printed, so stepResult is the indented
            // JSON of the modified document.
            parsedValue = JObject.Parse(rs?.ToString());
            stepResult = parsedValue?.ToString();
            return true;
        }

    }
}
