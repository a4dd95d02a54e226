/*
 * Adds or removes one protocol version, named by the operand, in a device configuration read by an
 * earlier step, then writes the whole document back. The previous result must be JSON with a
 * 'protocolVersions' array. 'ValueToSet' of 'True' adds the operand if absent, and 'False' removes
 * it. The edited document is sent to the 'url' parameter through XmlRest.SetRawData, and the
 * response body becomes the step result. Invalid input, JSON errors and messages mentioning
 * BadRequest fail the step, while OAuth errors and other exceptions propagate.
 */
using Newtonsoft.Json;
using McoTranslation.Message;
using EapNetworkLib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    /// <summary>
    /// Represents the ProtocolVersionSet pipeline step.
    /// </summary>
    /// 

    internal class PipelineStepProtocolVersionSet : PipelineStep
    {
        /// <summary>
        /// Name of the JSON property that holds the protocol version list.
        /// </summary>
        private const string jsonPath = "protocolVersions";


        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            // Falls back to NetworkManager.Instance when no transport was assigned.
            private get { return this.xmlRest ?? NetworkManager.Instance; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            bool valueExist = false;
            string result = null;
            string setContent = null;
            string uri = null;
            string lastProtocolVersionStatus = Pipeline.LastResult?.ToString();
            try
            {
                object urlValue;
                Pipeline.Parameters.TryGetValue("url", out urlValue);

                object valueToSet;
                Pipeline.Parameters.TryGetValue("ValueToSet", out valueToSet);

                // Case-sensitive: only the exact strings 'True' and 'False' are accepted, so
                // 'true' is rejected as invalid input.
                if (!valueToSet.Equals("False") && !valueToSet.Equals("True"))
                {
                    stepResult = valueToSet.ToString();
                    Log.Info("Input should be True or False. Invalid input recognized.");
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;                    
                    return false;

                }

                var json = JObject.Parse(lastProtocolVersionStatus);
                // Example: LastResult {"protocolVersions":["a","b"]} with Operand "c" and
                // ValueToSet "True" ends as ["a","b","c"]; with "False" and Operand "b" it ends as
                // ["a"]. A missing property makes SelectToken return null and this chain throw.
                var protocolVersionsArray = JArray.Parse(((JObject.Parse(json.ToString())).SelectToken(jsonPath)).ToString());
                var protocolVersionsList = protocolVersionsArray.ToObject<List<string>>();
                // The parameter is rewritten as lowercase text, while the checks below still use
                // the original 'True'/'False' held in valueToSet.
                Pipeline.Parameters["ValueToSet"] = bool.Parse((valueToSet).ToString()).ToString().ToLower();

                foreach (string str in protocolVersionsList)
                {
                    if (str.Equals(Operand))
                    {
                        valueExist = true;
                    }
                }


                // The operand is added only when absent. List.Remove drops just its first
                // occurrence.
                if (valueToSet.Equals("True") && !valueExist)
                {
                    protocolVersionsList.Add(Operand);
                }
                if (valueToSet.Equals("False") & valueExist)
                {
                    protocolVersionsList.Remove(Operand);
                }




                protocolVersionsArray = JArray.Parse(JsonConvert.SerializeObject(protocolVersionsList));
                // Replaces the array inside the parsed document, so every other property is sent
                // back unchanged.
                json.SelectToken(jsonPath).Replace(protocolVersionsArray);




                setContent = JsonConvert.SerializeObject(json);





                uri = (urlValue != null) ? urlValue.ToString() : null;

                // The request body is the full re-serialized document; a null url is passed on as
                // is.
                result = XmlRest.SetRawData(this.Pipeline, uri, setContent).Content;

                stepResult = result;

                return true;

            }
            catch (JsonSerializationException e)
            {
                stepResult = Pipeline.LastResult.ToString();
                Log.Error(string.Format("Error in Json Serialization : exception {0}", e));
                return false;

            }
            catch (JsonException e)
            {
                stepResult = Pipeline.LastResult;
                Log.Error(string.Format("PipelineStep ProtocolVersionSet failed: {0}", e));
                AddResultDetails(string.Format("ProtocolVersionSet failed: {0}", (e.InnerException != null ? e.InnerException.Message : e.Message)));
                return false;
            }
            catch (FormatException e)
            {
                stepResult = Pipeline.LastResult.ToString();
                Log.Info("Input should be true or false");
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error(string.Format("Invalid Boolean input recognized: exception {0}", e));
                AddResultDetails(e.Message);
                return false;
            }
            catch (EapOAuthAccessException ex)
            {
                string message = $"PipelineStepProtocolVersionSet failed: {ex}";
                stepResult = message;
                Log.Error(message);
                AddResultDetails($"PipelineStepProtocolVersionSet failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                // The stored OAuth token is cleared before rethrowing, either on a 401 from the
                // wrapped web exception or whenever the access manages OAuth itself.
                if (ex?.InnerException is EapWebProtocolException && ((EapWebProtocolException)ex.InnerException).Status == HttpStatusCode.Unauthorized || Pipeline.Access.ManageOAuth)
                {
                    Log.Info("OAuth token has expired");
                    Pipeline.Access.Credentials.OAuthToken = null;
                }
                throw;
            }
            catch (Exception e)
            {
                AddingExceptionToResultDetails(e);

                // Only exceptions whose message contains 'BadRequest' become a failed step with
                // InvalidInput. All others are rethrown after AddingExceptionToResultDetails
                // records them.
                if (!e.Message.Contains("BadRequest"))
                    throw e;

                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                Log.Error(result);
                stepResult = result;
                Log.Debug("Pipeline step " + "ProtocolVersionSet" + " threw an exception: " + "exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails($"  PipelineStep #{Pipeline.ExecuteNextOrderNumber} has ecountered an exception: {(e.InnerException != null ? e.InnerException.Message : e.Message)}");
                // The final step result is the previous result text, replacing the value assigned
                // a few lines above.
                stepResult = Pipeline.LastResult.ToString();
                return false;
            }

        }
    }




}
