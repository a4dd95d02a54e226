/*
 * Reads MCO item values out of a JSON document produced by the previous pipeline step and writes
 * them into each item's response. Execute parses Pipeline.LastResult into _ticket, or parses "{}"
 * when LastResult is empty. It then picks the config item requests whose metadata ticket matches
 * the ticket name taken from the parameters. SetMcoItemsValueAndResponseResult resolves each
 * item's JSON path against _ticket and sets its value and result code. Complex items are rebuilt
 * recursively into Mco trees by RetrieveComplexMcoValuesFromJson, using the SubMcoHierarchy
 * template. ReturnSingleStringValue parses LastResult again on its own for items marked
 * ExtractJsonTokens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using McoCommonLib.MCObjectModel;
using EapNetworkLib;
using ValueType = McoCommonLib.MCObjectModel.ValueType;


namespace MelteRo.Steps
{
    /// <summary>
    /// Per-run state lives in instance fields: Execute sets _ticket and _ticketName, and
    /// SetMcoItemsValueAndResponseResult replaces mcoAttributeList for each item.
    /// </summary>
    internal class PipelineStepRetrieveMcoValueFromJson : PipelineStep
    {
        /// <summary>
        /// Set in Execute before SetMcoItemsValueAndResponseResult reads it, so the order of those
        /// calls matters.
        /// </summary>
        private JObject _ticket;
        private string _ticketName;

        private string errorMsg;

        /// <summary>
        /// Replaced for each item inside the loop and only meaningful during that item's
        /// processing.
        /// </summary>
        List<McoAttribute> mcoAttributeList;

        protected override bool Execute(out object stepResult)
        {
            try
            {
                stepResult = Pipeline.LastResult;
                string resultDetails;
                // On a type mismatch, stepResult becomes the marker string "ERROR_TYPE_MISMATCH"
                // instead of the last result.
                if (!ValidateInput(typeof(string), out resultDetails))
                {
                    stepResult = "ERROR_TYPE_MISMATCH";
                    Log.Error("PipelineStepRetrieveMcoValueFromJson failed while validating input: " + resultDetails);
                    AddResultDetails("PipelineStepRetrieveMcoValueFromJson failed: " + resultDetails);
                    return false;
                }

                object mcoItemValue, listForEachItemValue;

                Pipeline.Parameters.TryGetValue("McoItems", out mcoItemValue);
                Pipeline.Parameters.TryGetValue("listForEachItemValue", out listForEachItemValue);

                object ticketValue = null;
                // listForEachItemValue holds the name of another parameter, and the ticket name is
                // read from that parameter. For example, listForEachItemValue = "currentTicket"
                // and Parameters["currentTicket"] = "status" give the ticket name "status".
                if (listForEachItemValue != null)
                    Pipeline.Parameters.TryGetValue((string)listForEachItemValue, out ticketValue);

                // Because joList is "{}", an empty LastResult produces an empty JSON object: path
                // lookups find nothing, and the NoTicket:NoIdentifier path yields the empty object
                // itself.
                string joList = "{}";
                if (mcoItemValue == null || listForEachItemValue == null || ticketValue == null)
                {
                    Log.Error("address=" + Pipeline.Access.Address + " step=RetrieveMcoValueFromJson message=The item definition is missing required parameters");
                    Pipeline.ConditionCode = false;
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameters 'McoItems' or 'listForEachItemValue'");
                    return false;
                }

                // McoItems must hold a List<ConfigItemRequest>, and the ticket parameter must hold
                // a string.
                var mcoItems = (List<ConfigItemRequest>)mcoItemValue;
                _ticketName = (string)ticketValue;

                if (string.IsNullOrEmpty(Pipeline.LastResult.ToString()))
                {
                    if (!string.IsNullOrEmpty(joList))
                    {
                        _ticket = JObject.Parse(joList);
                        stepResult = joList;
                    }
                    else
                    {
                        string sErr = string.Format("src=RetrieveMcoValueFromJson, method=Execute, message=No input provided for ticket:" + _ticketName);
                        Log.Error(sErr);
                        AddResultDetails(sErr);
                        return false;
                    }
                }
                else if (!string.IsNullOrEmpty(Pipeline.LastResult.ToString()))
                {
                    var sJson = Pipeline.LastResult.ToString();
                    // JObject.Parse throws a JsonReaderException (a JsonException) when the text
                    // is not a JSON object, such as an array, and that exception is handled by the
                    // catch below.
                    _ticket = JObject.Parse(sJson);
                }

                // Each request must carry a McoMetadata parameter for this filter. Where is lazy,
                // so the filter is evaluated while the foreach in
                // SetMcoItemsValueAndResponseResult iterates.
                var ciElements = mcoItems.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == _ticketName);
                SetMcoItemsValueAndResponseResult(ciElements);
            }
            catch (JsonException je)
            {
                errorMsg = string.Format("RetrieveMcoValueFromJson failed: {0}", je);

                stepResult = Pipeline.LastResult;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                // The detail text uses the inner exception's message when there is one, while the
                // log keeps the full exception.
                AddResultDetails(string.Format("RetrieveMcoValueFromJson failed: {0}", je.InnerException != null ? je.InnerException.Message : je.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieves the value of each MCO item of the ticket from the JSON response
        /// and sets it in the item's config item response.
        /// </summary>
        /// <param name="mcoItems">The MCO items of the current ticket</param>
        private void SetMcoItemsValueAndResponseResult(IEnumerable<ConfigItemRequest> mcoItems)
        {
            JToken mcoElement = null;
            foreach (var mcoItem in mcoItems)
            {
                object mcoMetaDataValue;
                mcoItem.ConfigItem.Parameters.TryGetValue("McoMetadata", out mcoMetaDataValue);

                object mcoComplex, SubMcoHieratchyValue;
                mcoItem.ConfigItem.Parameters.TryGetValue("IsComplex", out mcoComplex);
                mcoItem.ConfigItem.Parameters.TryGetValue("SubMcoHierarchy", out SubMcoHieratchyValue);
                object mcoAttributeValue;
                mcoItem.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributeValue);

                // Items without McoAttributes get an empty list, so the Contains checks below
                // simply return false.
                mcoAttributeList = (mcoAttributeValue != null) ? mcoAttributeValue as List<McoAttribute> : new List<McoAttribute>() as List<McoAttribute>;
                
                McoMetadata mcoMetaData = (McoMetadata)mcoMetaDataValue;

                // The return leaves the whole method, so items after this one in the sequence are
                // not processed.
                if (mcoMetaData == null)
                {
                    var warn = string.Format("  PipelineStepRetrieveMcoValueFromJson - Mco item {0} does not have associated metadata information", mcoItem.ConfigItem.ConfigItemId);
                    Log.Error(warn);
                    AddResultDetails(warn);
                    mcoItem.Response.Result = McoTranslation.Message.McoResultCode.Failed;
                    mcoItem.Response.ResultReason = McoTranslation.Message.McoResultReason.NotImplemented;
                    mcoItem.Response.DeviceResponse = Pipeline.DeviceResponse;
                    return;
                }

                object mcoAccess;
                mcoMetaData.Capabilities.TryGetValue("Access", out mcoAccess);
                // Only the exact Access value "WriteOnly" disables reading; a missing Access
                // capability counts as readable.
                bool isReadFromDevice = (!(mcoAccess != null && (string)mcoAccess == "WriteOnly"));
               
                // Leading dots are stripped to make a JSON path: ".status.state" becomes
                // "status.state". Capabilities must contain ValueType, or the indexer below
                // throws.
                string mcoJPath = mcoMetaData.Identifier.Id.TrimStart('.');
                var mcoValueType = (ValueType)mcoMetaData.Capabilities["ValueType"];
                bool isComplexMco = (mcoComplex != null && System.Convert.ToBoolean(mcoComplex));

                // This failure is recorded on the pipeline-level response rather than on the item,
                // and it also stops the remaining items.
                if (isComplexMco && SubMcoHieratchyValue == null)
                {
                    Log.Error("address=" + Pipeline.Access.Address + " step=RetrieveMcoValueFromJson method=SetMcoItemsValueAndResponseResult message=The item definition is missing required parameters");
                    Pipeline.ConditionCode = false;
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", "Missing required parameter 'SubMcoHierarchy'");
                    return;
                }
                
                var isCollectionSet = (isComplexMco && mcoValueType == ValueType.McoCollectionSet);
                if (!mcoJPath.Equals("NoTicket:NoIdentifier"))
                {                               
                    // For a collection set, a trailing dot is appended so the Substring at the
                    // last '.' below gives back the full path. For example, "jobs.list" becomes
                    // "jobs.list." and then "jobs.list", and "jobs" becomes "jobs." and then
                    // "jobs".
                    mcoJPath = (isCollectionSet && mcoJPath.LastIndexOf('.') != 0) ? mcoJPath + "." : mcoJPath;
                }
                if (mcoAttributeList.Contains(McoAttribute.UseConsecutiveGet) && mcoJPath != null)
                {
                    // With UseConsecutiveGet, only the segment after the last '|' is used:
                    // "a.b|c.d" becomes "c.d".
                    mcoJPath = mcoJPath.Split('|').Last();
                }

                if (mcoAttributeList.Contains(McoAttribute.ExtractJsonTokens))
                {
                    try
                    {
                        // ReturnSingleStringValue returns a string, and the cast wraps it in a
                        // JValue through JToken's implicit string conversion. The path is resolved
                        // against a fresh parse of LastResult rather than against _ticket.
                        mcoElement = (JToken)ReturnSingleStringValue(mcoJPath);
                    }
                    catch (EapItemNotSupportedException)
                    {
                        mcoElement = null;
                    }
                }

                else
                {
                    // NoTicket:NoIdentifier maps to the whole ticket. Otherwise only the first
                    // matching token is used, and collection sets use the path without its
                    // trailing dot.
                    mcoElement = (mcoJPath != "NoTicket:NoIdentifier") ? (!isCollectionSet ? (_ticket).SelectTokens(mcoJPath).FirstOrDefault() : (_ticket).SelectTokens(mcoJPath.Substring(0, mcoJPath.LastIndexOf('.'))).FirstOrDefault()) : _ticket;
                }

                // Write-only items are answered with an empty value and Success, whatever the
                // lookup found.
                if (!isReadFromDevice)
                {
                    // Write Only MCO, do nothing. Set default values.
                    mcoItem.Response.Value = string.Empty;
                    mcoItem.Response.DeviceResponse = Pipeline.DeviceResponse;
                    mcoItem.Response.Result = McoTranslation.Message.McoResultCode.Success;
                    mcoItem.Response.ResultReason = McoTranslation.Message.McoResultReason.None;
                }
                else if (mcoElement == null)
                {
                    // ReturnNullAsEmpty turns "not found" into an empty value with Success.
                    if (mcoAttributeList.Contains(McoAttribute.ReturnNullAsEmpty))
                    {
                        mcoItem.Response.Value = string.Empty;
                        Log.DebugFormat("The attribute 'ReturnNullAsEmpty' is being used and the element is null, so returning as empty string");
                        mcoItem.Response.Result = McoTranslation.Message.McoResultCode.Success;
                        mcoItem.Response.ResultReason = McoTranslation.Message.McoResultReason.None;                        
                    }
                    else
                    {
                        Log.DebugFormat("  PipelineStepRetrieveMcoValueFromJson - Mco item {0} not found in {1} ticket, jsonPath={2}.", mcoItem.ConfigItem.ConfigItemId, _ticketName, mcoJPath);

                        // The item's Value is left unset here; only the result codes mark it as
                        // unsupported.
                        mcoItem.Response.Result = McoTranslation.Message.McoResultCode.McoNotSupported;
                        mcoItem.Response.ResultReason = McoTranslation.Message.McoResultReason.NotSupportedByFirmware;
                    }
                }
                else
                {
                    Log.DebugFormat("  PipelineStepRetrieveMcoValueFromJson - Mco item {0}={1}, ticket={2}, jsonPath={3}.", mcoItem.ConfigItem.ConfigItemId, mcoElement, _ticketName, mcoJPath);

                    // The template carries SubMcoHierarchy as its value, and
                    // RetrieveComplexMcoValuesFromJson reads the child definitions from mco.Value.
                    var mcoItem2 = new Mco(mcoItem.ConfigItem.ConfigItemId, SubMcoHieratchyValue, McoType.Complex)
                    {
                        Metadata = mcoMetaData
                    };

                    // For simple items the token's ToString is used, which gives a string value
                    // without quotes and an object or array as formatted JSON text.
                    mcoItem.Response.Value = isComplexMco ?
                        RetrieveComplexMcoValuesFromJson(mcoElement, mcoItem2, (ValueType)mcoMetaData.Capabilities["ValueType"]) :
                        mcoElement == null ? null : mcoElement.ToString();

                    mcoItem.Response.Result = McoTranslation.Message.McoResultCode.Success;
                    mcoItem.Response.ResultReason = McoTranslation.Message.McoResultReason.None;
                }

                // Every item that reaches the end of an iteration gets the device response
                // attached, including not-found items.
                mcoItem.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }


        /// <summary>
        /// Extracts token values from a specific JSON path.
        /// </summary>
        public string ReturnSingleStringValue(string jsonPath)
        {            
            // LastResult is parsed again rather than reusing _ticket. Every match is kept, and the
            // matches are joined with "|": a path matching the ids 1 and 2 gives "1|2".
            IEnumerable<object> jTokens = JObject.Parse(Pipeline.LastResult.ToString()).SelectTokens(jsonPath.ToString())?.Select(s => (object)s).ToList();
            var values = jTokens;
            
            // SelectTokens returns an empty sequence rather than null when nothing matches, so
            // an empty result is also treated as not found.
            if (values == null || !values.Any())
            {                
                Log.WarnFormat("Element with jpath {0} not found in document", jsonPath);
                // This exception is caught by the ExtractJsonTokens branch, which turns it into a
                // null element and so a not-found result.
                throw new EapItemNotSupportedException();
            }

            return string.Join("|", values);
        }


        /// <summary>
        /// This method is used to retrieve the complex structured MCO value from the Json object.
        /// </summary>
        private object RetrieveComplexMcoValuesFromJson(JToken mcoElement, Mco mco, ValueType mcoValueType)
        {
            try
            {
                object value;  // can be list or collection
                switch (mcoValueType)
                {
                    // The element is re-parsed as a JSON array, and each entry is decoded as a
                    // McoSet with the same template, giving one List<Mco> per array entry.
                    case ValueType.McoCollectionSet:
                        var jsonArr = JArray.Parse(mcoElement.ToString());
                        var mcoList = new Collection<List<Mco>>();
                        foreach (JToken jtoken in jsonArr)
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            var newMcoList = RetrieveComplexMcoValuesFromJson(jtoken, mco, ValueType.McoSet) as List<Mco>;
                            mcoList.Add(newMcoList);
                        }
                        value = mcoList;
                        break;
                    // The outer loop runs over template members and the inner loop over array
                    // entries, so the output is grouped by member. With members A and B and two
                    // entries, the order is A0, A1, B0, B1.
                    case ValueType.McoCollection:
                        {
                            var mcos = mco.Value as List<Mco>;
                            var mcoMembers = new Collection<Mco>();

                            var jArr = JArray.Parse(mcoElement.ToString());
                            foreach (var m in mcos)
                            {
                                foreach (var jToken in jArr)
                                {
                                    // ReSharper disable once PossibleNullReferenceException
                                    mcoMembers.Add(new Mco(m.Name, null, m.Type)
                                    {
                                        Metadata = m.Metadata,
                                        Value =
                                            m.Type == McoType.Simple
                                                ? (m.Metadata.Identifier.Id == "NoTicket:NoIdentifier" ? ((JValue)jToken.SelectToken("$"))?.Value : ((JValue)jToken.SelectToken(m.Metadata.Identifier.Id))?.Value)
                                                : RetrieveComplexMcoValuesFromJson(jToken,
                                                    m, (ValueType)m.Metadata.Capabilities["ValueType"])
                                    });
                                }
                            }
                            value = mcoMembers;
                            break;
                        }
                    case ValueType.McoSet:
                        {
                            // Each member's path is resolved relative to this element. Members
                            // whose token is missing are left out of the list rather than added
                            // with a null value.
                            var mcoMembers = mco.Value as List<Mco>;
                            var mcoSetList = new List<Mco>();

                            foreach (var mcoMember in mcoMembers)
                            {
                                var jPath = mcoMember.Metadata.Identifier.Id.TrimStart('.');

                                var jToken = jPath.Equals("NoTicket:NoIdentifier") ? mcoElement.SelectToken("$") : mcoElement.SelectToken(jPath);

                                Mco newMcoItem = new Mco(mcoMember.Name, null, mcoMember.Type);

                                if (jToken != null)
                                {
                                    newMcoItem.Metadata = mcoMember.Metadata;
                                    if (mcoMember.Type == McoType.Simple)
                                    {
                                        // A simple member bound to NoTicket:NoIdentifier gets a
                                        // null value even though a token was found.
                                        newMcoItem.Value = jPath.Equals("NoTicket:NoIdentifier") ? null : ((JValue)jToken).Value;
                                    }
                                    else
                                    {
                                        var newMcoValueType = (ValueType)mcoMember.Metadata.Capabilities["ValueType"];
                                        if (newMcoValueType != ValueType.McoSet)
                                        {
                                            // For non-set complex members with a dotted path, the
                                            // parent path is looked up again, mirroring the
                                            // trailing-dot handling of collection sets above. For
                                            // example, "status.jobs." is cut back to
                                            // "status.jobs".
                                            if (jPath.Contains('.'))
                                            {
                                                jPath = jPath.Substring(0, jPath.LastIndexOf('.'));
                                                jToken = mcoElement.SelectToken(jPath);
                                            }
                                            else if (newMcoValueType == ValueType.McoCollectionSet)
                                            {
                                                // An undotted collection-set path is resolved again,
                                                // with NoTicket:NoIdentifier mapping to the element
                                                // itself.
                                                jPath = mcoMember.Metadata.Identifier.Id.TrimStart('.');
                                                jToken = jPath.Equals("NoTicket:NoIdentifier") ? mcoElement : mcoElement.SelectToken(jPath);
                                            }
                                        }

                                        newMcoItem.Value = RetrieveComplexMcoValuesFromJson(jToken, mcoMember, newMcoValueType);
                                    }

                                    mcoSetList.Add(newMcoItem);
                                }
                            }

                            value = mcoSetList;
                            break;
                        }
                    default:
                        // Value types other than the three handled here produce a null value.
                        value = null;
                        break;
                }

                return value;
            }
            catch (JsonException e)
            {
                errorMsg = string.Format("The method RetrieveComplexMcoValuesFromJson in RetrieveMcoValueFromJson failed: {0}", e);
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails(string.Format("The method RetrieveComplexMcoValuesFromJson in RetrieveMcoValueFromJson failed: {0}", e.InnerException != null ? e.InnerException.Message : e.Message));
                // On a JSON error, the value returned is the boolean false, not a list, and the
                // top level stores it as the item's value.
                return false;
            }
        }


    }
}
