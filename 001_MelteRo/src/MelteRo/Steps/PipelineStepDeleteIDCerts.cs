/*
 * Deletes identity certificates listed in the previous step's JSON, except those used for
 * networkIdentity or emailSigning. The "jsonPath" parameter selects certificate ids from
 * LastResult. For each id, the certificate's first link href and its usage are looked up in the
 * same document, and an empty-body SetRawData call is sent to the href. Fewer than two ids ends
 * the step as a success without deleting anything. The result is the response of the last deletion
 * sent, or null if none was sent.
 */
using System;
using MelteRo.Pipes;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepDeleteIDCerts : Steps.PipelineStep
    {
        INetworkManagerJsonRest jsonRest = null;
        /// <summary>
        /// JSON Rest Service
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }
        /// <summary>
        /// Optional client override; while it is null, calls go to the step's NetworkManager.
        /// </summary>
        INetworkManagerXmlRest xmlRest = null;
        /// <summary>
        /// XML Rest Service
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        } 

        /// <summary>
        /// Outline O2- Delete the Idenity Certificate
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            List<string> ids = new List<string>();
            string hrefId = null;
            string response = null;
            string certificateUsage = null;
            string url = null;
            try
            {
                #region get Parameters 
                Pipeline.Parameters.TryGetValue("jsonPath", out dynamic jsonPath);
                #endregion

                // A null or non-JSON previous result makes Parse throw. No keyword appears in that
                // message, so the catch returns false.
                JObject rootObject = JObject.Parse(Pipeline.LastResult?.ToString());
                ids = rootObject.SelectTokens((string)jsonPath.ToString()).
                Select(id => (string)id).ToList();
                stepResult = string.Empty;

                // With zero or one id nothing is deleted and the step reports Success with a
                // detail message, so a lone certificate is never removed here.
                if (ids.Count < 2)
                {
                    String message = string.Format("Certificate cannot be removed");
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    stepResult = string.Empty;                   

                    AddResultDetails(message);
                    return true;
                }

                foreach (string id in ids)
                {
                    // certificateUsage first holds the JSONPath and is then overwritten with the
                    // selected value's JSON text. Contains therefore matches names inside an
                    // array. A certificate with no usage field gives null and is skipped.
                    certificateUsage = "certificates[?(@.certificateId =='" + id + "')].certificateUsage";
                    hrefId = "certificates[?(@.certificateId =='" + id + "')].links[0].href";
                    url = rootObject.SelectToken(hrefId)?.ToString();
                    certificateUsage= rootObject.SelectToken(certificateUsage)?.ToString();
                    // Example: three ids with usages ["networkIdentity"],
                    // ["emailSigning","networkIdentity"] and ["serverAuth"]; only the third is
                    // deleted.
                    if (certificateUsage != null && !certificateUsage.Contains("networkIdentity") && !certificateUsage.Contains("emailSigning"))
                    {
                        response = XmlRest.SetRawData(Pipeline, url, string.Empty).Content;
                    }
                }
                stepResult = response;
                return true;
                }
            catch (Exception e)
            {
                string errorMessage = e.Message;
                Pipeline.Result = McoResultCode.Failed;
               
                // The "501" case adds a detail and an error log, then ends with false like the
                // other non-NotFound failures.
                if (errorMessage.Contains("501"))
                {                    
                    AddResultDetails(string.Format("Failed in PipelineStepDeleteIDCerts"));
                    Log.Error("The Certificate is not implemented. So cannot delete the certificate");
                }
                else if (errorMessage.Contains("BadRequest"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                }
                else if (errorMessage.Contains("NotFound"))
                {
                    throw new EapItemNotSupportedException();
                }
                stepResult = "";
                Log.Warn("The details of exception occured: exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(string.Format("Failed in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                return false;
            }
        }

    }
}
