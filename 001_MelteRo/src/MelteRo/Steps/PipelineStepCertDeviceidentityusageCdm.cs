/*
 * Reads the usage list of one certificate chosen by thumbprint. The previous step leaves
 * comma-separated thumbprints in Pipeline.LastResult. Only when the "selectorValue" parameter
 * matches one of them, ignoring case, is a JSONPath filter built and the "url" endpoint queried
 * through JsonRest. The usages are returned joined with "|". A missing or unmatched selector ends
 * the step as a success with an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    class PipelineStepCertDeviceidentityusageCdm : PipelineStep
    {
        /// <summary>
        /// Optional client override; while it is null the getter falls back to the step's
        /// NetworkManager.
        /// </summary>
        INetworkManagerJsonRest jsonRest = null;
        /// <summary>
        /// JSON Rest Service
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            string deviceIdentityUsageCertResponse = string.Empty;
            string hrefId = string.Empty;
            string cerDeviceIdUsageCDMResponse = string.Empty;
            try
            {
                #region Parameters
                
                Pipeline.Parameters.TryGetValue("url", out dynamic url);
                Pipeline.Parameters.TryGetValue("selectorValue", out dynamic selectorValue);

                string certUsageUrl = url.ToString();
                // A null or empty selector is not an error: the step reports Success with reason
                // None and returns an empty result.
                if (string.IsNullOrEmpty(selectorValue))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    return true;
                }
                #endregion
                // With no previous result the list is empty, so hrefId stays empty and the
                // not-present branch below is taken. Example: "AB12,cd34" gives two entries; any
                // spaces around commas stay in the entries and stop them from matching.
                string[] thumbPrintList = Pipeline.LastResult?.ToString().Split(',').ToList().ToArray() ?? new string[0];                

                foreach (string thumbPrint in thumbPrintList)
                {                                        
                    if (string.Compare(thumbPrint, selectorValue.ToString(),StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // The filter uses the lowercased selector, so the device's thumbPrint must
                        // be stored in lowercase for the path to select it.
                        hrefId = "certificates[?(@.thumbPrint=='" + (selectorValue.ToString()).ToLower() + "')].certificateUsage";                       
                    }
                }
                if (hrefId.Equals(string.Empty))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    AddResultDetails("The provided selectorValue  is not present in device");
                    Log.Debug("The provided selectorValue  is not present in device");
                    return true;
                }

                deviceIdentityUsageCertResponse = JsonRest.GetJsonRestValue(Pipeline, certUsageUrl,
                   new JsonSelectionParams { JsonPath = hrefId }, null, string.Empty);
                // The selected value must be a JSON array of strings; e.g.
                // ["networkIdentity","emailSigning"] becomes "networkIdentity|emailSigning". A
                // null response becomes an empty string here.
                var ValueSplit = JsonConvert.DeserializeObject<List<string>>(deviceIdentityUsageCertResponse ?? string.Empty);
                cerDeviceIdUsageCDMResponse = string.Join("|", ValueSplit ?? new List<string>());
            }
            catch (JsonReaderException e)
            {
                // Only JSON parsing errors are caught; other exceptions, such as from the REST
                // call, leave the step.
                string errorMessage = $"PipelineStepCertDeviceidentityusageCdm failed:{e}";
                stepResult = string.Empty;
                Log.Error(errorMessage);
                AddResultDetails(" Caught exception while parsing json in PipelineStepCertDeviceidentityusageCdm.");
                return false;
            }

            stepResult = cerDeviceIdUsageCDMResponse;
            return true;
        }
    }
}
