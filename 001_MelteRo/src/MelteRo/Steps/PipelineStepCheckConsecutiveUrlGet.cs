/*
 * Resolves a chained URL for configuration items marked for consecutive GETs and flags items that
 * skip the GET. Execute selects the requests in "McoItems" whose metadata Identifier.Ticket equals
 * the value of the parameter named by "listForEachItemValue", and CheckForAttribute walks them.
 * For an item with UseConsecutiveGet, its Identifier.Id is split on "|" into JSONPath segments.
 * Each segment except the last is applied to the document fetched from the current "url"
 * parameter, and the selected value replaces "url", so each fetch follows the link found by the
 * previous one. The step passes the previous result through unchanged; its effect is the rewritten
 * pipeline parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using Newtonsoft.Json.Linq;
using McoCommonLib.MCObjectModel;

namespace MelteRo.Steps
{
    class PipelineStepCheckConsecutiveUrlGet : PipelineStep
    {
        INetworkManagerXmlRest xmlRest = null;
        /// <summary>
        /// Xml Rest Service
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager; }
            set { xmlRest = value; }
        }
        /// <summary>
        /// Holds the attributes of the item being processed. It is reassigned on each loop pass, so
        /// after the call it reflects the last item.
        /// </summary>
        List<McoAttribute> mcoAttributeList = null;

        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("McoItems", out dynamic itemCollection);
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out dynamic listCurrentValue);
            // Two-level lookup: the first parameter supplies a key name, and this reads the
            // parameter stored under that key to get the value items are matched on.
            Pipeline.Parameters.TryGetValue(listCurrentValue, out dynamic ticketName);            

            // A missing item list fails the whole config item with InvalidInput and returns false
            // before any item is looked at.
            if (null == itemCollection)
            {
                stepResult = "ERROR_NULL_PARAMETER:McoItems";
                string strErrorDesc = string.Format("PipelineStep parameter {0} is null.  Input Validation failed.", "McoItems");
                Log.Error(strErrorDesc);
                Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'McoItems'");
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                return false;
            }
            List<ConfigItemRequest> configItemCollection = ((List<ConfigItemRequest>)itemCollection);
            // The query is lazy: the McoMetadata casts and comparisons run only while
            // CheckForAttribute enumerates it, so errors from them surface inside that method.
            var mcoItems = (from cir in configItemCollection
                            where ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == (string)ticketName
                            select (cir));
            CheckForAttribute(mcoItems);
            stepResult = Pipeline.LastResult; 
            return true;            
        }

        public void CheckForAttribute(IEnumerable<ConfigItemRequest> mcoItems)
        {
            try
            {
                // tryCount is shared by all items in this call and becomes 1 after the first chain
                // resolution. Only the first matching item with a valid Id follows the chain;
                // later items still get their SkipGetOperation and updateUrlDynamic handling.
                int tryCount = 0;

                foreach (ConfigItemRequest itemRequest in mcoItems)
                {
                    itemRequest.ConfigItem.Parameters.TryGetValue("McoMetadata", out dynamic mcoMetadata);
                    itemRequest.ConfigItem.Parameters.TryGetValue("McoAttributes", out dynamic mcoAttributes);
                    itemRequest.ConfigItem.Parameters.TryGetValue("updateUrlDynamic", out dynamic updatedURL);

                    mcoAttributeList = mcoAttributes as List<McoAttribute>;

                    if (null != mcoMetadata)
                    {
                        McoMetadata metadata = (McoMetadata)mcoMetadata;

                        if (null != mcoAttributeList)
                        {
                            if (mcoAttributeList.Contains(McoAttribute.UseConsecutiveGet))
                            {
                                // Example: an Id "a.href|b.href|c" gives three segments. With n
                                // segments the loop below makes n-1 GETs, so only "a.href" and
                                // "b.href" are followed and "c" is never used.
                                List<string> urlSearchQuery = metadata.Identifier.Id.Split('|').ToList();
                                // Validation failures here only mark the config item Failed with
                                // InvalidInput; the loop goes on and Execute still returns true.
                                if (!Pipeline.Parameters.TryGetValue("url", out dynamic descriptorUrl))
                                {
                                    string strErrorType1 = "ERROR_NULL_PARAMETER:url";
                                    string strErrorDesc = string.Format("PipelineStep parameter {0} is null.  Input Validation failed.", strErrorType1);
                                    Log.Error(strErrorDesc);
                                    Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'Url'");
                                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                                }
                                else if (string.IsNullOrEmpty(metadata.Identifier.Id?.ToString()))
                                {
                                    string strErrorType2 = "ERROR_NULL_VALUE: mcoMetadata.Identifier.Id";
                                    string strErrorDesc = string.Format("PipelineStep parameter {0} is null.  Input Validation failed.", strErrorType2);
                                    Log.Error(strErrorDesc);
                                    Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'mcoMetadata.Identifier.Id'");
                                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                                }
                                else
                                {
                                    var jPathCount = 0;
                                    var hrefResponse = string.Empty;
                                    if (tryCount <= 0)
                                    {
                                        foreach (string id in urlSearchQuery)
                                        {
                                            if (jPathCount < urlSearchQuery.Count - 1)
                                            {
                                                hrefResponse = XmlRest.GetRawData(Pipeline, Pipeline.Parameters["url"].ToString()).Content;
                                                if (!string.IsNullOrEmpty(hrefResponse))
                                                {
                                                    // The raw body goes through
                                                    // ParsePCConnectedDeviceResponse before it is parsed
                                                    // as a JSON object.
                                                    hrefResponse = Pipeline.ParsePCConnectedDeviceResponse(hrefResponse);
                                                    // If the segment selects nothing, "url" is set to
                                                    // null for the next fetch.
                                                    Pipeline.Parameters["url"] = (JObject.Parse(hrefResponse).SelectToken(id))?.ToString();
                                                }
                                            }
                                            jPathCount++;
                                        }
                                        tryCount++;
                                    }
                                }
                            }

                            if (mcoAttributeList.Contains(McoAttribute.SkipGetOperation))
                            {
                                // Only a fixed marker string is stored under the "skipGet" key.
                                Pipeline.Parameters.Add("skipGet", "skipGetOPeration");
                            }
                        }
                        // An item-level "updateUrlDynamic" is applied after any chain resolution,
                        // so it overrides the resolved link.
                        if (null != updatedURL)
                        {
                            Pipeline.Parameters["url"] = updatedURL;
                        }                       
                    }
                }
            }
            
            catch (Exception e)
            {
                // Any failure is logged as a warning and rethrown, so the caller sees the original
                // exception type.
                string errorMessage = $"Failed message: {e.Message}";
                Log.Warn("Exception occured in PipelineStepCheckMultipleGet : " + errorMessage);
                throw e;
            }
        }            
    }
}
