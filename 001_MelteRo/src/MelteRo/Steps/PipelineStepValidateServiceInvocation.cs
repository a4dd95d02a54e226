/*
 * Verifies a service-invocation notification write by reading the setting back from the url
 * parameter and comparing its serviceCalledMessagingEnabled with the value in the JSON held in the
 * pipeline's last result. A mismatch marks the config item response SetVerifyFailed and returns
 * false. A match marks it Success and passes the last result on. Access-token exceptions
 * propagate, while any other failure, such as unparsable JSON or a missing url, fails the step
 * with a null result.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepValidateServiceInvocation : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }
        protected override bool Execute(out object stepResult)
        {
            string expected = null;
            string result;
            try
            {
                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                object returnAs;
                Pipeline.Parameters.TryGetValue("returnNullAs", out returnAs);
                if (returnAs != null)
                {
                    string returnNullAs = (string)returnAs;
                }
                JObject item = JObject.Parse(Pipeline.LastResult.ToString());
                string relativeUrl = url.ToString();
                result = XmlRest.GetRawData(Pipeline, relativeUrl).Content;
                JToken myJson = JObject.Parse(result);
                // Deep equality compares JSON type and value, so "True" as a string and true as a
                // boolean differ. A property missing on both sides counts as equal and passes.
                if (!JToken.DeepEquals(item["serviceCalledMessagingEnabled"], myJson["serviceCalledMessagingEnabled"]))
                {
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    stepResult = Pipeline.LastResult;
                    AddResultDetails(String.Format("Set verify failure in Pipeline step {0}",Pipeline.ExecuteNextOrderNumber));
                    return false;
                }
            }
            catch (EapOAuthAccessException)
            {
                // Access-token errors leave the step unchanged instead of becoming a step failure.
                throw;
            }
            catch (Exception ex)
            {
                expected = null;
                stepResult = expected;
                Log.Debug(
                    String.Format(
                        "Pipeline step ValidateServiceInvocation threw an InvalidCastException: exception= {0}", ex));
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }

            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Success;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.None;
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
