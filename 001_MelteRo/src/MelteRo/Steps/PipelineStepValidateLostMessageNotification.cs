/*
 * Verifies a lost-messaging settings write by reading the settings back and comparing them with
 * the JSON the previous step sent, which is held in the pipeline's last result. Execute fetches
 * the url with a raw REST get and compares lostMessagingEnabled and lostMessages by deep JSON
 * equality. ResponseResult then decides by the deviceType parameter: EN needs both to match, DI
 * needs only the flag, and any other type fails. The outcome is written to the config item
 * response. Access-token exceptions propagate, and any other exception fails the step with its
 * message.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepValidateLostMessageNotification : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// The XmlRestApi to use. This is configured through the pipeline parameters.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }
        protected override bool Execute(out object stepResult)
        {
            var expected = string.Empty;
            try
            {
                object url;
                Pipeline.Parameters.TryGetValue("url", out url);
                object deviceType;
                Pipeline.Parameters.TryGetValue("deviceType", out deviceType);
                JToken item = JObject.Parse(Pipeline.LastResult.ToString());
                string relativeurl = url != null ? url.ToString() : null;
                var response = XmlRest.GetRawData(Pipeline, relativeurl).Content;
                JToken myJson = JObject.Parse(response);
                JToken myMessageInfo = myJson.SelectToken("lostMessages");
                // DeepEquals compares the JSON token type as well as the value, so the string
                // "True" and the boolean true do not match. A property missing on both sides
                // counts as equal.
                bool lostMessagingEnabledFlag = JToken.DeepEquals(item["lostMessagingEnabled"], myJson["lostMessagingEnabled"]);
                bool lostMessagingFlag = JToken.DeepEquals(item["lostMessages"], myJson["lostMessages"]);
                // A missing deviceType parameter throws here, and the general catch fails the
                // step.
                string result = ResponseResult(deviceType.ToString(), lostMessagingEnabledFlag, lostMessagingFlag);
                if (result.Equals("Success"))
                {
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.None;

                }
                else if (result.Equals("Failure"))
                {
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    stepResult = Pipeline.LastResult;
                    AddResultDetails(string.Format("PipelineStep {0} Set verify Failed for {1} and {2}", Pipeline.ExecuteNextOrderNumber,item["lostMessagingEnabled"],item["lostMessages"]));
                    return false;
                }
            }
            catch (EapOAuthAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                stepResult = ex.Message;
                Log.Error(ex.Message);
                AddResultDetails(string.Format("Pipelinestep {0} : {1}", Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Example: for "DI", a matching flag with differing messages gives "Success", while the
        /// same inputs for "EN" give "Failure". The device type comparison is case-sensitive.
        /// </summary>
        public string ResponseResult(string deviceType,bool lostMessagingEnabledFlag,bool lostMessagingFlag)
        {
            string success = "Success";
            string failure = "Failure";
            if (deviceType.Equals("EN"))
            {
                if (lostMessagingEnabledFlag && lostMessagingFlag)
                {
                    return success;
                }
                else
                {
                    return failure;
                }
            }
            else if(deviceType.Equals("DI"))
            {
                if (lostMessagingEnabledFlag)
                {
                    return success;
                }
                else
                {
                    return failure;
                }
            }
            return failure;
        }
    }
}
