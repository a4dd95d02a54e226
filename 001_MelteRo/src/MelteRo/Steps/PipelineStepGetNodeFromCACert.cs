/*
 * Reads one field from each certificate URL in the previous step's "|"-separated list and joins
 * the values with ":". Operand picks the field: "publicKey" reads keyInfo.modulus and
 * "serialNumber" reads serialNumber. Each URL is queried through JsonRest. Any exception fails the
 * step, with its type and message in the result details.
 */
using System;
using MelteRo.Pipes;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;



namespace MelteRo.Steps
{
    class PipelineStepGetNodeFromCACert : Steps.PipelineStep
    {
        INetworkManagerJsonRest jsonRest = null;
        /// <summary>
        ///JSON Rest Service
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }

        /// <summary>
        /// Outline O2- getting Id from CA cert
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        internal const string PUBLIC_KEY = "publicKey";
        internal const string PUBLIC_KEY_PATH = "keyInfo.modulus";
        internal const string SERIAL_NUMBER = "serialNumber";

        protected override bool Execute(out object stepResult)
        {
            string hrefResponse, concatenateSearchResults;
            string hrefId = null;
            List<string> idList = new List<string>();
            
            try
            {   
                #region get Parameters                
                // Any other Operand leaves hrefId null, and the queries are sent with a null
                // JsonPath.
                switch (Operand)
                {
                    case PUBLIC_KEY:
                        hrefId = PUBLIC_KEY_PATH;
                        break;
                    case SERIAL_NUMBER:
                        hrefId = SERIAL_NUMBER;
                        break;                    
                }                
                #endregion


                // A null previous result gives a null list, and the loop throws into the catch.
                // Example: "u1|u2" with serial numbers "01" and "02" yields "01:02".
                List<string> certificateUrls = Pipeline.LastResult?.ToString().Split('|').ToList();
                foreach (var certficateUrl in certificateUrls)
                {
                    hrefResponse = JsonRest.GetJsonRestValue(Pipeline, certficateUrl,
                        new JsonSelectionParams { JsonPath = hrefId },
                        null, string.Empty);                    
                    // Values keep URL order; a null response is kept too and shows as an empty
                    // segment in the join.
                    idList.Add(hrefResponse);
                }                
                concatenateSearchResults = String.Join(":", idList);
            }
            catch (Exception e)
            {
                string errorDetails = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                Log.Error("The details of the error occured for PipelineStepGetNodeFromCACert : " + errorDetails);

                AddResultDetails(string.Format("Failed in PipelineStepGetNodeFromCACert: {0}", errorDetails));
                stepResult = "";
                return false;
            }
            stepResult = concatenateSearchResults;
            return true;
        }

    }
}
