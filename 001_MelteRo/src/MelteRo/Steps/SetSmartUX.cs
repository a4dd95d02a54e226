/*
 * Sends one setting to the device as JSON. The previous step's value is lower-cased, wrapped in an
 * object with a single requestedLinkPlatformEnabled property and written to url. On success
 * LastResult is passed on as the step result.
 */
using System;
using Newtonsoft.Json;






namespace MelteRo.Steps
{
    /// <summary>
    /// Json.NET writes the property under its declared name, so the body looks like
    /// {"requestedLinkPlatformEnabled":"true"}, with the value as a JSON string and not as a
    /// boolean.
    /// </summary>
    public class RequestedLinkPlatformEnabled
    {
        public string requestedLinkPlatformEnabled { get; set; }
    }
    class PipelineStepSetSmartUX : PipelineStep
    {
        /// <summary>
        /// Returns an empty string if serialization throws, which Execute treats as invalid input.
        /// </summary>
        public string SmartUXSetStructure(string requestedLinkPlatformEnabled)
        {
            var json = string.Empty;
            try
            {
                var objon = new RequestedLinkPlatformEnabled()
                {
                    requestedLinkPlatformEnabled = requestedLinkPlatformEnabled
                };
                json = JsonConvert.SerializeObject(objon);
            }
            catch (JsonSerializationException jex)
            {
                PipelineStep.Log.Debug(string.Format("Error in Json Serialization for RequestedLinkPlatformEnabled Configuration: exception={0}", jex));
            }
            catch (Exception ex)
            {
                PipelineStep.Log.Debug(string.Format("Error while creating Json structure for RequestedLinkPlatformEnabled Configuration: exception={0}", ex));
            }
            return json;
        }
        protected override bool Execute(out object stepResult)
        {
            string result = string.Empty;
            string putpost = string.Empty;
            object url;
            Pipeline.Parameters.TryGetValue("url", out url);

            string strUrl = url.ToString();
            string sval = Pipeline.LastResult.ToString();

            try
            {
                // Lower-casing turns an input such as "True" into "true" before it is serialized.
                putpost = SmartUXSetStructure(sval.ToLower());

                if (string.IsNullOrEmpty(putpost))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails(String.Format("Invalid input in PipelineStepSetSmartUX"));
                    return false;
                }
                result = NetworkManager.SetRawData(Pipeline, strUrl, putpost).Content;

                stepResult = Pipeline.LastResult.ToString();
                return true;
            }
            catch (Exception ex)
            {
                string eMsg = ex.Message;
                Log.Error(eMsg);
                AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                // Rethrown after logging, so the caller decides the pipeline result; this step
                // never sets Result on exceptions.
                throw ex;
            }

        }
    }
}
