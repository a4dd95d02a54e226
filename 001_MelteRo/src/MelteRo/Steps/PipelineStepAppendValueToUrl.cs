/*
 * Extends the pipeline's "url" parameter by one path segment taken from the previous step's
 * result, so later steps read the longer URL from Parameters. An empty previous result fails the
 * step with InvalidInput and leaves the URL as it was. Any exception is caught, and its message
 * text decides the pipeline's result code.
 */
namespace MelteRo.Steps
{
    using MelteRo.Pipes;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;

    internal class PipelineStepAppendValueToUrl : PipelineStep
    { 
        private INetworkManagerJsonRest jsonRest;

        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Each getter returns the injected client if one was set, and the shared NetworkManager
        /// otherwise.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest { private get { return jsonRest ?? NetworkManager; } set { jsonRest = value; } }

        internal INetworkManagerXmlRest XmlRest { private get { return xmlRest ?? NetworkManager; } set { xmlRest = value; } }

        protected override bool Execute(out object stepResult)
        {
            try
            {
                object urlobj;
                // LastResult must be non-null here; calling ToString on null throws, and the catch
                // below handles it.
                string lastValue = Pipeline.LastResult.ToString();
                Pipeline.Parameters.TryGetValue("url", out urlobj);
                if (string.IsNullOrEmpty(lastValue))
                {
                    stepResult = string.Empty;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string resultDetails = string.Format("The value to append is null or empty. Input Validation failed.");
                    Log.Error(resultDetails);
                    AddResultDetails("Input validation failed, Null Value");
                    return false;
                }

                string updatedUrl= urlobj.ToString() + "/" + lastValue;
                Pipeline.Parameters["url"] = updatedUrl;                
                // The appended segment, not the new URL, becomes this step's result.
                stepResult = lastValue;

            }
            catch (Exception ex)
            {
                string error = ex.Message;
                Pipeline.Result = McoResultCode.Failed;
                this.AddResultDetails($"The value to append is null or empty. Failed in pipelinestep {Pipeline.ExecuteNextOrderNumber}");
                // The message text decides the outcome. "BadRequest" keeps Failed with
                // InvalidInput, "NotFound" sets the pipeline back to Success with no reason, and
                // anything else stays Failed. The step returns false in every case.
                if (error.Contains("BadRequest"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;                   
                }
                else if (error.Contains("NotFound"))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                }
                stepResult = string.Empty;
                Log.Warn("The details of exception occurred: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
            return true;
        }
    }
}
