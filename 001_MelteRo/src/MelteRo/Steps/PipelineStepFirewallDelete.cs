/*
 * Sends one request per numeric rule id in the pipeline's last result, each through
 * NetworkManager.SetRawData with an empty body, to the "url" parameter with "/" and the id
 * appended. Ids are separated by '|'. A null last result fails the step with InvalidInput. A
 * network error stops the loop, and requests already sent for earlier ids are not undone.
 */
using System;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// Deletes the firewall entries whose ids are given in the last result and returns the last result
    /// </summary>
    internal class PipelineStepFirewallDelete : PipelineStep
    {
        #region Propoerties
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Returns the injected client or NetworkManager.Instance; the requests below go through
        /// NetworkManager directly.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager.Instance; }
            set { xmlRest = value; }
        }
        #endregion

        #region Methods

        protected override bool Execute(out Object stepResult)
        {
            object insertUrl;
            // If the parameter is missing, insertUrl is null and string concatenation treats it as
            // empty, so each url becomes just "/" plus the id.
            Pipeline.Parameters.TryGetValue("url", out insertUrl); 
            string ruleids = Pipeline.LastResult?.ToString();            

            try
            {
                if (ruleids != null)
                {
                    // Example: "3|x|7" sends requests for url/3 and url/7; "x" and empty pieces
                    // fail TryParse and are skipped without error.
                    string[] ids = ruleids.Split('|');
                    foreach (var res in ids)
                    {
                        int idUri;
                        if (Int32.TryParse(res, out idUri))
                        {
                            var updatedUrl= insertUrl + "/" + idUri;
                            var response = NetworkManager.SetRawData(Pipeline, updatedUrl?.ToString(), string.Empty);
                            PipelineStep.Log.Debug("Delete url is " + updatedUrl);
                        }
                    }
                }
                else
                {
                    // Only a null last result reaches this branch; an empty string splits into one
                    // unparsable piece and the step succeeds.
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    stepResult = string.Empty;
                    return false;
                }
            }
            catch (EapNetworkException exception)
            {
                var exceptionMessage = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                exceptionMessage = exception.InnerException != null
                    ? exceptionMessage + " InnerException= " + exception.InnerException.Message
                    : exceptionMessage;
                PipelineStep.Log.Error("The details of the error occured for PipelineStepFirewallDelete : exception type=" +
                            exception.GetType().Name + ", exception message=" + exception.Message);
                AddResultDetails(exceptionMessage);
                // A BadRequest marks the result as invalid input; any other network error also
                // fails the step.
                if (exceptionMessage.Contains("BadRequest"))
                {
                    AddResultDetails(string.Format("Bad Request for {0}, id not present on device or deleted already",
                        Pipeline.ConfigItemRequest.Value));
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    stepResult = Pipeline.LastResult;
                    return false;
                }
                // Network errors other than BadRequest fail the step without setting Result or
                // ResultReason.
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (Exception exception)
            {
                // Reports the inner exception's message when there is one, otherwise the outer
                // message.
                string message = string.Format("PipelineStepFirewallDelete throws Exeception : {0} ",
                    exception.InnerException != null ? exception.InnerException.Message : exception.Message);
                PipelineStep.Log.Error(message);
                AddResultDetails(message);
                stepResult = Pipeline.LastResult;
                return false;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }
        #endregion
    }
}
