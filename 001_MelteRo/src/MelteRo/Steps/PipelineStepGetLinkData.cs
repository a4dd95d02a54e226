/*
 * Follows the links listed in the previous step's JSON output and collects each link's raw
 * content. Execute deserializes the result into SmartUXLinks, fetches every Href through XmlRest,
 * and serializes a Rel-to-content dictionary as the step result. A result with no Links list is
 * reported as not supported, and JSON that fails to deserialize fails the item as DeviceError.
 */
#region

using System.Collections.Generic;
using MelteRo.Metadata;
using MelteRo.Pipes;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using EapNetworkLib;

#endregion

namespace MelteRo.Steps
{
    internal class PipelineStepGetLinkData : PipelineStep
    {
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        private INetworkManagerXmlRest _xmlRest;

        /// <summary>
        /// Reads fall back to the shared NetworkManager.Instance whenever no client has been
        /// assigned through the setter.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return _xmlRest ?? MelteRo.Pipes.NetworkManager.Instance; } set { _xmlRest = value; } }
        
        protected override bool Execute(out object stepResult)
        {
            string linkData = null;
            Dictionary<string,object> LinkRelations = new Dictionary<string, object>();
            try
            {
                var link = JsonConvert.DeserializeObject<SmartUXLinks>(Pipeline.LastResult.ToString(), JsonSerializerSettings);
                if (link?.Links != null)
                {
                    foreach (var linkData1 in link.Links)
                    {
                        // Links are fetched one at a time in list order. A duplicate Rel makes
                        // Dictionary.Add throw ArgumentException, which this step does not catch.
                        var ret = XmlRest.GetRawData(Pipeline, linkData1.Href).Content;
                        LinkRelations.Add(linkData1.Rel, ret);
                    }
                    // Serialized with default settings, so the Rel keys keep their exact text. An
                    // empty but non-null Links list still produces "{}", so only a missing Links
                    // list reaches the not-supported exception.
                    linkData = JsonConvert.SerializeObject(LinkRelations);
                }
                
                stepResult = linkData;
                if (stepResult == null)
                {
                    // No links present: report the item as not supported.
                    throw new EapItemNotSupportedException();
                }
                    
            }
            catch (JsonSerializationException ex) 
            {
                // linkData is still null at this point, so the step result is null alongside the
                // DeviceError failure.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                string message = string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber,
                                           ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                PipelineStep.Log.Debug(message);
                stepResult = linkData;
                AddResultDetails("Handling JsonSerializationException for PipelineStepGetLinkData : " + message);
                return false;
            }
            return true;
        }
    }

    public class SmartUXLinks
    {
        public string Categories { get; set; }
        public IEnumerable<LinkInfo> Links { get; set; }
    }

    public class LinkInfo
    {
        public string Href { get; set; }
        public string Method { get; set; }
        public string Rel { get; set; }
    }

}
