/*
 * Deletes one CA certificate on the device by thumbprint. The lowercased thumbprint from the
 * previous step is appended to the "url" parameter and sent through XmlRest.SetRawData with an
 * empty body, and the response content becomes the step result. A missing thumbprint fails with
 * InvalidInput. A failure whose message contains "NotFound" becomes EapItemNotSupportedException;
 * other failures return false.
 */
using System;
using MelteRo.Pipes;
using McoTranslation.Message;
using Newtonsoft.Json.Linq;
using EapNetworkLib;


namespace MelteRo.Steps
{
    class PipelineStepDeleteCaCert : Steps.PipelineStep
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
        /// Outline O3- Deleting the CA Certificate
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            string response = string.Empty;
            string urlAddToDelete;
            try
            {
                #region get Parameters                          
                // Example: LastResult "AB12CD" with url "/certs" produces the request path
                // "/certs/ab12cd".
                string thumbPrint = Pipeline.LastResult?.ToString().ToLower();                
                Pipeline.Parameters.TryGetValue("url", out dynamic url);
                // This branch sets only ResultReason; Pipeline.Result is left as it was.
                if (string.IsNullOrEmpty(thumbPrint))
                {
                    stepResult = string.Empty;                    
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string strErrorDesc = string.Format("The thumbprint to set is null.  Input Validation failed.");
                    Log.Error(strErrorDesc);
                    AddResultDetails("Input validation failed, Null Thumbprint");
                    return false;
                }
                #endregion

                // If "url" is absent, url is null and this line throws, which lands in the catch
                // below with Result set to Failed.
                urlAddToDelete = url.ToString() + "/" + thumbPrint;
                response = XmlRest.SetRawData(Pipeline, urlAddToDelete, string.Empty).Content;                
                stepResult = response;
            }
            catch (Exception e)
            {
                // The failure is classified by text in the exception message. "BadRequest" adds
                // InvalidInput, "NotFound" escapes as EapItemNotSupportedException, and anything
                // else keeps only Result Failed.
                string errorMessage = e.Message;

                Pipeline.Result = McoResultCode.Failed;
                if (errorMessage.Contains("BadRequest"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;                    
                }

                else if (errorMessage.Contains("NotFound"))
                {
                    throw new EapItemNotSupportedException();
                }
                stepResult = string.Empty;
                Log.Warn("The details of exception occured: exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                // ExecuteNextOrderNumber is included so the detail names the pipeline position of
                // the failure.
                AddResultDetails(string.Format("The Thumbprint of the certificate may not be passed correct.Failed in pipelinestep {0}", Pipeline.ExecuteNextOrderNumber));
                return false;
            }            
            return true;
        }

    }
}
