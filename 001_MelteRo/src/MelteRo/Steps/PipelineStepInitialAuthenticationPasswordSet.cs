/*
 * Reads one value from the device with an XML GET on "url", selected by the "xpath" parameter and
 * sent with the "getTicket" parameter as the cookie value, and returns that value. A missing
 * resource marks the item McoNotSupported. Any other failure is logged, and the step returns true
 * on every path.
 */
using EapNetworkLib;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Summary Peform get request to get value of initial password flag
    /// </summary>
    internal class PipelineStepInitialAuthenticationPasswordSet : PipelineStep
    {
        private Pipes.INetworkManagerXmlRest xmlRest;
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            private get { return this.xmlRest ?? this.NetworkManager; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            object url;
            this.Pipeline.Parameters.TryGetValue("url", out url);

            object xpath;
            this.Pipeline.Parameters.TryGetValue("xpath", out xpath);

            object ticketObject;
            this.Pipeline.Parameters.TryGetValue("getTicket", out ticketObject);

            string xpathValue = xpath != null ? xpath.ToString() : null;

            string resourceUrl = url != null ? url.ToString() : null;

            string cookieValue = ticketObject != null ? ticketObject.ToString() : null;

            string ticket = string.Empty;

            try
            {

               ticket = this.XmlRest.GetXmlRestValue(this.Pipeline, resourceUrl, new Pipes.XmlSelectionParams { Xpath = xpathValue }, null, cookieValue);
               // stepResult temporarily holds LastResult only to decide the pipeline result below.
               // It is replaced by ticket before returning.
               stepResult = this.Pipeline.LastResult;
            }
            catch (EapResourceNotFoundException error)
            {
                this.Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.McoNotSupported;
                this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.None;
                EapLog.PipelineLog.Warn("Pipeline.Execute() returned Resource Not Found for address " + this.Pipeline.Access.Address + ", CI=" + this.Pipeline.ConfigItemRequest.ConfigItemId + ".");
                // The error message plays the same role here, so a non-empty message also leads to
                // the Success marking below.
                stepResult = error.Message;
            }
            catch(Exception ex)
            {
                PipelineStep.Log.Error("Initial Password set status cannot be retrieved " + ex.Message);
                // ticket is still empty here because the read did not complete, and the Success
                // marking below is skipped.
                stepResult = ticket;
                return true;
            }

            if (!string.IsNullOrEmpty(stepResult?.ToString()))
            {
                this.Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
            }

            // Whatever path was taken, the value handed back is the XPath result, or an empty
            // string on the not-found path.
            stepResult = ticket;

            return true;
        }
    }
}
