/*
 * Sets the usage of one identity certificate chosen by thumbprint. It reads the collection at
 * "url" to get its "version", then checks that the "thumbprint" parameter appears in the previous
 * step's comma-separated list. It looks up that certificate's id among product-signed or CA-signed
 * identity certificates. It then sends the version and the "identityCertificateUsage" value, as a
 * one-element array, to url + "/" + id. An unknown thumbprint fails with InvalidInput before
 * anything is written.
 */
using MelteRo.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepSetIdentityUsageCdm : PipelineStep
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
        INetworkManagerXmlRest xmlRest = null;
        /// <summary>
        /// Xml Rest Service
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            // When no client is set, this getter falls back to
            // MelteRo.Pipes.NetworkManager.Instance.
            private get { return xmlRest ?? MelteRo.Pipes.NetworkManager.Instance; }
            set { xmlRest = value; }
        }
        /// <summary>
        /// Request body; CertificateUsage is always an array, even for a single usage.
        /// </summary>
        internal class certUsage
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "certificateUsage")]
            public JArray CertificateUsage { get; set; }
        }

        protected override bool Execute(out object stepResult)
        {
            string deviceId = string.Empty, setIdentityCertificateUsageResponse;
            string certUsageUrl = string.Empty;
            string certIdResponse = string.Empty, hrefId = string.Empty;
            string selectorValue = string.Empty;


            try
            {
                #region get parameters
                Pipeline.Parameters.TryGetValue("url", out dynamic Url);
                Pipeline.Parameters.TryGetValue("thumbprint", out dynamic SelectorValue);
                Pipeline.Parameters.TryGetValue("identityCertificateUsage", out dynamic setIdentityCertificateUsage);
                #endregion
                certUsageUrl = Url.ToString();
                // The selector is lowercased, but the list entries are compared case-sensitively,
                // so an entry must already be lowercase to match.
                selectorValue = SelectorValue.ToString().ToLower();                

                setIdentityCertificateUsageResponse = XmlRest.GetRawData(Pipeline, certUsageUrl).Content;
                JArray certUsageArray = new JArray();
                // If the collection has no "version", versionResult is null and Convert.ToString
                // below yields an empty string.
                JToken versionResult = JObject.Parse(setIdentityCertificateUsageResponse.ToString()).SelectToken("version");

                // A null previous result leaves this array null; the loop then throws, and only
                // JsonReaderException is caught here.
                string[] thumbPrintList = Pipeline.LastResult?.ToString().Split(',').ToList().ToArray();                
                foreach (string thumbPrint in thumbPrintList)
                {                    
                    if (thumbPrint == selectorValue)
                    {
                        // The thumbprint is tested in each alternative of the certificate
                        // type, so the filter holds however && and || are grouped.
                        hrefId = "certificates[?(@.thumbPrint=='" + selectorValue + "' " +
                                      "&& @.certificateType == 'identityCertificateProductSigned' ||  " +
                                      "@.thumbPrint=='" + selectorValue + "' " +
                                      "&& @.certificateType == 'identityCertificateCaSigned')].certificateId";
                        Log.Debug(hrefId);
                        certIdResponse = JsonRest.GetJsonRestValue(Pipeline, certUsageUrl,
                        new JsonSelectionParams { JsonPath = hrefId }, null, string.Empty);
                        // Example: url "/certificates", list "aa,bb", thumbprint "bb" and
                        // certificateId "7" give "/certificates/7". A thumbprint listed twice
                        // appends the id twice.
                        certUsageUrl = certUsageUrl + "/" + certIdResponse;
                    }
                    
                }
                if (hrefId.Equals(string.Empty))
                {
                    stepResult = string.Empty;
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails("The provided thumbprint  is not present in device");
                    Log.Debug("The provided thumbprint  is not present in device");
                    return false;
                }
               
                // The usage is added as one element; e.g. "networkIdentity" becomes
                // ["networkIdentity"].
                certUsageArray.Add(setIdentityCertificateUsage);
                
                
                //Device id identity usage setting
                deviceId = JsonConvert.SerializeObject(new certUsage
                {
                    Version = Convert.ToString(versionResult),
                    CertificateUsage = certUsageArray
                });

                // The write goes to the certificate URL built above, while the version came from
                // the earlier collection GET.
                setIdentityCertificateUsageResponse = XmlRest.SetRawData(Pipeline,
                                   certUsageUrl, deviceId).Content;

                stepResult = setIdentityCertificateUsageResponse;
                return true;
            }
            catch (JsonReaderException e)
            {
                // Only JSON read errors are caught; REST failures and missing parameters leave the
                // step as exceptions.
                string errorMessage = $"PipelineStepSetIdentityUsageCdm failed:{e}";
                stepResult = string.Empty;
                Log.Error(errorMessage);
                AddResultDetails("Caught exception while parsing json in PipelineStepSetIdentityUsageCdm.");
                return false;
            }
        }

    }
}
