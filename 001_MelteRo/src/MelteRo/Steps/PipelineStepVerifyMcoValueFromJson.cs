/*
 * Checks, after a set operation, that each requested config item's value matches what the device
 * reports in a JSON ticket held in the previous step's result. Execute keeps only the requests
 * whose metadata names the current ticket. It parses the ticket into a field and hands the
 * requests to VerifyMcoItemValueAndSetResponseResultJson, which resolves each item's JSON path,
 * picks skip, not-found, match or mismatch, and writes the outcome into that request's Response.
 * Complex values go to VerifyComplexConfigItemForJson, which recurses by value type through nested
 * collections and sets. Execute returns true even when individual items fail, because failures are
 * carried per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EapNetworkLib;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline is used to verify that the value that has been Set in the printer is the same as the value that has been retrieved from the printer.
    /// </summary>
    internal class PipelineStepVerifyMcoValueFromJson : PipelineStep
    {
        /// <summary>
        /// Parsed ticket shared between Execute and the per-item verification; it must be set
        /// before VerifyMcoItemValueAndSetResponseResultJson runs.
        /// </summary>
        JObject ticket;
        /// <summary>
        /// Ticket name used to filter requests; it is read from the parameter whose key is the
        /// value of "listForEachItemValue".
        /// </summary>
        string ticketName;
        /// <summary>
        /// Last error text, overwritten by each catch block in this class.
        /// </summary>
        string errorMsg;

        /// <summary>
        /// <para>'LastResult' contains the result of the previous step</para>
        /// <para>This step verifies if the value of the mco that has been Set has been set or not in the printer</para>
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns>True always returns true if all is well</returns>
        protected override bool Execute(out object stepResult)
        {
            try
            {
                // input validation
                string result;
                if (!ValidateInput(typeof(string), out result))
                {
                    stepResult = result;
                    return false;
                }

                // Extract the necessary details
                Pipeline.Parameters.TryGetValue("McoItems", out object mcoItems);
                // This is an indirection: the parameter holds the key of another parameter, and
                // that second parameter holds the ticket name.
                Pipeline.Parameters.TryGetValue("listForEachItemValue", out object listForEachItemValue);
                object itemTicketNameObj = null;
                if (listForEachItemValue != null)
                    Pipeline.Parameters.TryGetValue((string)listForEachItemValue, out itemTicketNameObj);

                // Checked only after the lookups above, so a missing McoItems fails the config
                // item response as invalid input before any parsing happens.
                if (mcoItems == null)
                {
                    stepResult = "ERROR_NULL_PARAMETER:McoItems";
                    var logMsg = $"PipelineStep parameter {"McoItems"} is null.  Input Validation failed.";
                    Log.Error(logMsg);
                    AddResultDetails(logMsg);
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }

                // The direct cast assumes the parameter is exactly a List<ConfigItemRequest>; any
                // other type throws InvalidCastException, which neither catch block handles.
                List<ConfigItemRequest> requests = (List<ConfigItemRequest>)mcoItems;
                this.ticketName = (string)itemTicketNameObj;

                string lastResult = Pipeline.LastResult.ToString();
                // Malformed JSON here raises JsonReaderException, which is caught by the first
                // catch block below.
                this.ticket = JObject.Parse(lastResult);

                // Requests whose metadata ticket differs from ticketName are left untouched. If
                // ticketName is null, only requests whose ticket is also null are kept.
                IEnumerable<ConfigItemRequest> requestsmcos = requests.Where(cir => ((McoCommonLib.MCObjectModel.McoMetadata)
                    cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == this.ticketName);

                // Results are written into each request's Response object, not returned, so the
                // step result below is just the unchanged previous result.
                VerifyMcoItemValueAndSetResponseResultJson(requestsmcos);
                stepResult = Pipeline.LastResult;

                return true;
            }
            catch (JsonReaderException ex)
            {
                // JsonReaderException derives from JsonException, so this catch must stay ahead of
                // the broader one or it would never be reached.
                errorMsg = $"VerifyMcoValueFromJson failed: {ex}";
                stepResult = Pipeline.LastResult;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails("LastResult was not in a valid JSON format in PipelineStepVerifyMcoValueFromJson. Cught exception while parsing");

                return false;
            }
            catch (JsonException ex)
            {
                errorMsg = $"VerifyMcoValueFromJson failed: {ex}";
                stepResult = Pipeline.LastResult;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails($"VerifyMcoValueFromJson failed with JsonException: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");

                return false;
            }
        }

        /// <summary>
        /// This method validates individual list of Mco and sets response
        /// </summary>
        /// <param name="mcoItems">List of Mco items</param>
        void VerifyMcoItemValueAndSetResponseResultJson(IEnumerable<ConfigItemRequest> mcoItems)
        {
            // Declared outside the loop, so one item's element carries over to the next unless
            // that item's own path assigns it again.
            JToken mcoElement = null;
            string jsonPath;
            bool read;
            ValueType valueType;

            foreach (ConfigItemRequest requestmco in mcoItems)
            {
                // The try sits inside the loop, so a JSON error on one item is logged and the loop
                // moves on; that item's Response keeps whatever it already held.
                try
                {
                    requestmco.ConfigItem.Parameters.TryGetValue("McoMetadata", out object mcoMetadata);
                    requestmco.ConfigItem.Parameters.TryGetValue("McoAttributes", out object mcoAttributes);
                    requestmco.ConfigItem.Parameters.TryGetValue("IsComplex", out object configItemIsComplex);

                    McoCommonLib.MCObjectModel.McoMetadata mcoMetadataObj = (McoCommonLib.MCObjectModel.McoMetadata)mcoMetadata;
                    List<McoCommonLib.MCObjectModel.McoAttribute> mcoAttributesObj = (List<McoCommonLib.MCObjectModel.McoAttribute>)mcoAttributes;

                    // A missing capability counts as false, so values are verified unless the flag
                    // is explicitly true.
                    mcoMetadataObj.Capabilities.TryGetValue("IsSecuredValue", out object isSecureValueObj); // Avoid logging passwords or sensitive data.
                    mcoMetadataObj.Capabilities.TryGetValue("Access", out object access); // ReadOnly, WriteOnly, or ReadWrite
                    mcoMetadataObj.Capabilities.TryGetValue("ValueType", out object valueTypeObj); // String, Tristate, Integer, Enum, McoSet, Integer/String

                    bool isSecureValue = isSecureValueObj != null && (bool)isSecureValueObj;
                    // Readable unless the access is exactly "WriteOnly"; a missing access
                    // capability counts as readable.
                    read = access == null || (string)access != "WriteOnly";
                    // Defaults to String when no value type is given, which later sends complex
                    // items to the default branch of the complex check.
                    valueType = valueTypeObj == null
                        ? McoCommonLib.MCObjectModel.ValueType.String
                        : (McoCommonLib.MCObjectModel.ValueType)valueTypeObj;
                    // Convert.ToBoolean accepts a bool or strings such as "true", so the parameter
                    // need not be a boxed bool.
                    bool isComplex = configItemIsComplex != null && Convert.ToBoolean(configItemIsComplex);
                    bool isCollectionSetComplex = isComplex &&
                        valueType == McoCommonLib.MCObjectModel.ValueType.McoCollectionSet;
                    jsonPath = mcoMetadataObj.Identifier.Id;
                    // For a complex collection set a trailing dot is appended and later stripped
                    // with Substring up to the last dot. For example Id "a.b" becomes "a.b." and
                    // then selects "a.b", and an Id with no dot (LastIndexOf is -1) becomes "x."
                    // and then selects "x".
                    jsonPath = isCollectionSetComplex
                        ? jsonPath.LastIndexOf('.') != 0
                            ? jsonPath + "."
                            : jsonPath
                        : jsonPath;

                    if (mcoAttributesObj != null && mcoAttributesObj.Contains(McoCommonLib.MCObjectModel.McoAttribute.UseConsecutiveGet))
                    {
                        // With consecutive gets the Id lists several paths joined by '|', and only
                        // the last is used: "a.b|c.d" gives "c.d".
                        jsonPath = jsonPath?.Split('|').Last();
                    }

                    if (mcoAttributesObj != null && mcoAttributesObj.Contains(McoCommonLib.MCObjectModel.McoAttribute.ExtractJsonTokens))
                    {
                        // Reparses LastResult and gets every match joined with '|', and the
                        // request value is normalised the same way below, so both sides compare as
                        // pipe-joined text.
                        mcoElement = ReturnSingleStringValue(jsonPath);
                        IEnumerable<string> textValues = requestmco.Value as IEnumerable<string>;
                        // Nulls are dropped before joining: ["a", null, "b"] becomes "a|b".
                        textValues = textValues?.ToList().Where(item => item != null).ToList();
                        // Overwrites the request's own value so that the string comparisons
                        // further down see the joined text.
                        JToken jTokenValues = textValues != null ? string.Join("|", textValues) : requestmco.Value?.ToString();
                        requestmco.Value = jTokenValues;
                    }
                    else
                    {
                        
                        // The sentinel Id "NoTicket:NoIdentifier" means the whole ticket is the
                        // element. Otherwise the first token matching the path is used, and null
                        // means the path was not found.
                        mcoElement = jsonPath != "NoTicket:NoIdentifier"
                        ? !isCollectionSetComplex
                            ? ticket.SelectTokens(jsonPath).FirstOrDefault()
                            : ticket.SelectTokens(jsonPath.Substring(0, jsonPath.LastIndexOf('.'))).FirstOrDefault()
                        : ticket;
                    }
                    // Branch order matters: no read access wins over the secure/skip check, which
                    // wins over not-found, so an unreadable or skipped item never reports
                    // not-found or a mismatch.
                    if (!read)
                    {
                        AddResultDetails("The mco does not have read access, so skipping verification");
                        Log.Debug("The mco does not have read access, so skipping verification");
                        requestmco.Response.Value = String.Empty;
                        requestmco.Response.Result = McoResultCode.Success;
                        requestmco.Response.ResultReason = McoResultReason.None;
                    }
                    // Checking whether IsSecureValue set as true for current mco. Skipping verification if so.
                    else if (isSecureValue || IsSkipSetVerification(new McoCommonLib.MCObjectModel.Mco(requestmco.ConfigItem.ConfigItemId, requestmco.ConfigItem.Value, McoCommonLib.MCObjectModel.McoType.Simple)
                        {
                            Metadata = mcoMetadataObj,
                            McoAttributes = mcoAttributesObj,
                        }))
                    {
                        // Secure values are never compared, so they never reach the comparison
                        // logging. The response value is set to the whole previous result rather
                        // than the item's value.
                        AddResultDetails("Skipping verification after set operation");
                        Log.Debug("Skipping verification after set operation");
                        requestmco.Response.Value = Pipeline.LastResult;
                        requestmco.Response.Result = McoResultCode.Success;
                        requestmco.Response.ResultReason = McoResultReason.None;
                    }
                    else if (mcoElement == null)
                    {
                        // With ReturnNullAsEmpty a missing element is only logged. Result and
                        // ResultReason are left as they were, whatever the log text says.
                        if (mcoAttributesObj != null && mcoAttributesObj.Contains(McoCommonLib.MCObjectModel.McoAttribute.ReturnNullAsEmpty))
                        {
                            Log.DebugFormat($@"The attribute 'ReturnNullAsEmpty' is being used and the element is null, so returning as SetVerifyFailed");
                        }
                        else
                        {
                            // A missing path is reported as not supported by firmware rather than
                            // as a failed verification.
                            Log.DebugFormat("  PipelineStepVerifyMcoValueFromJson - Mco item {0} not found in {1} ticket, jsonPath={2}.", requestmco.ConfigItem.ConfigItemId, ticketName, jsonPath);
                            AddResultDetails($"Mco item is not found");
                            requestmco.Response.Result = McoResultCode.McoNotSupported;
                            requestmco.Response.ResultReason = McoResultReason.NotSupportedByFirmware;
                        }
                    }
                    else
                    {
                        // Checking whether SkipCaseSensitiveCheck attribute is set for current mco.
                        if (mcoAttributesObj!=null && mcoAttributesObj.Contains(McoCommonLib.MCObjectModel.McoAttribute.SkipCaseSensitiveCheck))
                        {
                            // A case-insensitive match ends this item here. A mismatch falls
                            // through to the exact comparison and the complex check below.
                            if (string.Equals(requestmco.Value.ToString(), mcoElement?.ToString(), StringComparison.OrdinalIgnoreCase))
                            {
                                Log.DebugFormat($@"  PipelineStepVerifyMcoValueFromJson - Set verification succeeded");
                                requestmco.Response.Value = mcoElement?.ToString();
                                requestmco.Response.Result = McoResultCode.Success;
                                requestmco.Response.ResultReason = McoResultReason.None;
                                requestmco.Response.DeviceResponse = Pipeline.DeviceResponse;
                                continue;
                            }
                        }

                        // Simple items compare the token's string form with the request value's
                        // string form, so JSON 5 and a requested "5" match.
                        if (!isComplex)
                        {
                            if (mcoElement?.ToString() == requestmco.Value.ToString())
                            {
                                Log.DebugFormat($@"  PipelineStepVerifyMcoValueFromJson - Set verification succeeded");
                                requestmco.Response.Value = mcoElement?.ToString();
                                requestmco.Response.Result = McoResultCode.Success;
                                requestmco.Response.ResultReason = McoResultReason.None;
                                requestmco.Response.DeviceResponse = Pipeline.DeviceResponse;
                                continue;
                            }
                        }

                        if (isComplex)
                        {
                            // The complex check is given the config item's value, not
                            // requestmco.Value, which may have been rewritten above.
                            var setSuccessful = VerifyComplexConfigItemForJson(mcoElement, new McoCommonLib.MCObjectModel.Mco(requestmco.ConfigItem.ConfigItemId, requestmco.ConfigItem.Value, McoCommonLib.MCObjectModel.McoType.Complex)
                            {
                                Metadata = mcoMetadataObj,
                                McoAttributes = mcoAttributesObj,
                            }, valueType);
                            // The reported value is the requested config value, not what the
                            // device returned, whether the check passed or failed.
                            requestmco.Response.Value = requestmco.ConfigItem.Value;
                            requestmco.Response.Result = setSuccessful ? McoResultCode.Success : McoResultCode.Failed;
                            requestmco.Response.ResultReason = setSuccessful ? McoResultReason.None : McoResultReason.SetVerifyFailed;
                            Log.DebugFormat("  PipelineStepVerifyMcoValueFromJson - Set verification {4}. Mco item {0}={1}, ticket={2}, jsonPath={3}.", requestmco.ConfigItem.ConfigItemId, mcoElement?.ToString(), this.ticketName, jsonPath, requestmco.Response.Result);
                        }
                        else
                        {
                            // Only simple items that matched neither comparison reach here; the
                            // requested value is logged and added to the details.
                            var addToResultDetailsString = $@"  PipelineStepVerifyMcoValueFromJson - Set verification failed. Mco item {requestmco.ConfigItem.ConfigItemId}={requestmco.Value}, ticket={ticketName}, jsonPath={jsonPath}.";
                            Log.Debug(addToResultDetailsString);
                            AddResultDetails(addToResultDetailsString);
                            requestmco.Response.Result = McoResultCode.Failed;
                            requestmco.Response.ResultReason = McoResultReason.SetVerifyFailed;
                        }
                    }
                    
                    // Items that succeeded through a continue above set DeviceResponse themselves,
                    // because the continue skips this line.
                    requestmco.Response.DeviceResponse = Pipeline.DeviceResponse;
                }
                catch (JsonException ex)
                {
                    // This handler does not touch the item's Response, so a parse or path error on
                    // one item gives no per-item failure code.
                    errorMsg = $"VerifyMcoValueFromJson failed: {ex} for item {requestmco.ConfigItemId}";
                    Pipeline.ConditionCode = false;
                    Log.Error(errorMsg);
                    AddResultDetails($"VerifyMcoValueFromJson failed with JsonException: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                }
            }
        }

        /// <summary>
        /// Recursive check of a complex value against its JSON token, chosen by value type.
        /// McoCollectionSet matches array elements by a selector sub-item, McoCollection checks
        /// that every value appears in the array, and McoSet checks each member by path. Any other
        /// type falls back to comparing the scalar text.
        /// </summary>
        private bool VerifyComplexConfigItemForJson(JToken mcoElement, McoCommonLib.MCObjectModel.Mco mco, ValueType valueType)
        {
            try
            {
                // The skip attribute is checked on the item passed in; sub-items built for the
                // recursion carry their own attributes or none.
                if (IsSkipSetVerification(mco))
                {
                    return true;
                }

                switch (valueType)
                {
                    case ValueType.McoCollectionSet:
                        {
                            // The value must be a Collection of lists; any other shape means the
                            // value cannot be verified and returns false.
                            var mcoListValue = mco.Value as Collection<List<McoCommonLib.MCObjectModel.Mco>>;
                            if (mcoListValue == null)
                            {
                                return false;
                            }

                            var rootElement = mcoElement as JArray;
                            var resultBoolList = new List<bool>();

                            foreach (var item in mcoListValue)
                            {
                                IDictionary<string, string> mcoMetadataIdentifierDict = null;
                                // The indexer throws KeyNotFoundException if SelectorMcos is
                                // absent; only a present key holding null yields a null selector.
                                var capabilities = mco.Metadata.Capabilities["SelectorMcos"];
                                if (capabilities != null)
                                {
                                    // Only the first listed selector name is used. Duplicate names
                                    // would make ToDictionary throw ArgumentException, which the
                                    // JsonException catch does not handle.
                                    mcoMetadataIdentifierDict = ((IList)capabilities).Cast<string>().ToList().ToDictionary(key => key, key => string.Empty);
                                }

                                string selector;
                                if (mcoMetadataIdentifierDict != null)
                                {
                                    var pair = mcoMetadataIdentifierDict.FirstOrDefault();
                                    selector = pair.Key;
                                }
                                else
                                {
                                    selector = null;
                                }
                                // Every device element is scanned for each requested entry, and
                                // entries whose selector value matches no element are never
                                // checked, so they do not cause a failure.
                                foreach (var element in rootElement)
                                {
                                    var matchingItem = item.Where(x => x.Name.Equals(selector)).FirstOrDefault();
                                    var subTicketElement = element.SelectToken(matchingItem.Metadata.Identifier.Id);
                                    // object.Equals needs both the same type and the same value.
                                    // Json.NET stores JSON integers as long, so a selector held as
                                    // an int does not match.
                                    if (matchingItem.Value.Equals((((JValue)subTicketElement).Value)))
                                    {
                                        // Each sub-item is looked up by its own Id inside the
                                        // matched element and verified by its own value type.
                                        item.ToList().ForEach(val =>
                                        {
                                            subTicketElement = element.SelectToken(val.Metadata.Identifier.Id);
                                            var subMco = new McoCommonLib.MCObjectModel.Mco(mco.Name, val, McoCommonLib.MCObjectModel.McoType.Complex)
                                            {
                                                Metadata = mco.Metadata
                                            };

                                            var mcoValueType = (McoCommonLib.MCObjectModel.ValueType)val.Metadata.Capabilities["ValueType"];
                                            resultBoolList.Add(VerifyComplexConfigItemForJson(subTicketElement, val, mcoValueType));
                                        });

                                        // resultBoolList is shared across all entries and
                                        // elements, so any earlier failure also fails every later
                                        // check.
                                        if (resultBoolList.Contains(false))
                                        {
                                            return false;
                                        }
                                        // The continue resumes the element scan, so several
                                        // elements with the same selector value are all verified.
                                        continue;
                                    }
                                }
                            }

                            return true;
                        }
                    case ValueType.McoCollection:
                        {
                            // Repeats the skip check from the top of the method; it cannot change
                            // the outcome here.
                            if (IsSkipSetVerification(mco))
                            {
                                return true;
                            }

                            var mcoListValue = mco.Value as Collection<McoCommonLib.MCObjectModel.Mco>;
                            if (mcoListValue == null)
                            {
                                return false;
                            }

                            // The requested sub-values are collected into a JArray so they can be
                            // compared with the device's array by token value.
                            JArray valueToSet = new JArray();
                            mcoListValue.ToList().ForEach(submcoObj =>
                            {
                                var subMco = submcoObj;
                                valueToSet.Add(subMco.Value);
                            });

                            var rootElement = mcoElement as JArray;
                            // Set difference ignores order and extra device entries: requesting
                            // [1,2] against a device array [2,1,3] leaves nothing over and passes,
                            // while requesting [1,4] leaves 4 over and fails.
                            return !valueToSet.Except(rootElement).Any();
                        }
                    case ValueType.McoSet:
                        // A set's value must be a List of sub-items; any other shape fails the
                        // check.
                        var mcoList = mco.Value as List<McoCommonLib.MCObjectModel.Mco>;
                        if (mcoList == null)
                        {
                            return false;
                        }

                        return mcoList.All(submco =>
                        {
                            var jsonName = submco.Metadata.Identifier.Id;
                            // The sentinel Id maps to "$", so that member is compared against the
                            // whole element.
                            jsonName = jsonName.Equals("NoTicket:NoIdentifier") ? "$" : jsonName;
                            var subTicketElement = mcoElement.SelectToken(jsonName);
                            // Secure or skipped members count as verified before any lookup result
                            // is examined, so they pass even when missing from the device.
                            if ((submco.Metadata.Capabilities.ContainsKey("IsSecuredValue") && Convert.ToBoolean(submco.Metadata.Capabilities["IsSecuredValue"])) || IsSkipSetVerification(submco))
                            {
                                return true;
                            }

                            // A missing member fails, and a simple member fails on string
                            // mismatch, so a simple member that reaches the next check always
                            // matches.
                            if (subTicketElement == null || (submco.Type == McoCommonLib.MCObjectModel.McoType.Simple && subTicketElement?.ToString() != submco.Value?.ToString()))
                            {
                                return false;
                            }

                            if (submco.Type == McoCommonLib.MCObjectModel.McoType.Simple)
                            {
                                if (subTicketElement?.ToString() == submco.Value?.ToString())
                                {
                                    return true;
                                }
                            }

                            // Complex members recurse with their own value type; a member that is
                            // neither Simple nor Complex passes once it is found.
                            if (submco.Type == McoCommonLib.MCObjectModel.McoType.Complex)
                            {
                                var submcoValueType = (McoCommonLib.MCObjectModel.ValueType)submco.Metadata.Capabilities["ValueType"];

                                if (!VerifyComplexConfigItemForJson(subTicketElement, submco, submcoValueType))
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                    default:
                        if (IsSkipSetVerification(mco))
                        {
                            return true;
                        }
                        // The cast assumes a scalar token: an object or array element throws
                        // InvalidCastException, while a null element gives a null value and false.
                        string mcoValue = ((JValue)mcoElement)?.Value?.ToString();
                        // String.Equals(object) is true only when mco.Value is a string with the
                        // same text. A non-string value such as an int never matches, nor does a
                        // missing or null element.
                        if (mcoValue != null && mcoValue.Equals(mco.Value))
                        {
                            return true;
                        }
                        return false;
                }
            }
            catch (JsonException ex)
            {
                errorMsg = $"The method VerifyComplexConfigItemForJson in VerifyMcoValueFromJson failed: {ex}";
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails($"The method VerifyComplexConfigItemForJson in VerifyMcoValueFromJson failed: {(ex.InnerException != null ? ex.InnerException.Message : ex.Message)}");
                return false;
            }
        }

        /// <summary>
        /// Checks if the set verification needs to be skipped for the entire mco tree based on the attribute
        /// </summary>
        /// <param name="mco"></param>
        /// <returns></returns>
        private bool IsSkipSetVerification(McoCommonLib.MCObjectModel.Mco mco)
        {
            // Only this item's own attribute list is checked; null attributes mean verification
            // goes ahead.
            if (mco.McoAttributes != null && mco.McoAttributes.Contains(McoCommonLib.MCObjectModel.McoAttribute.SkipSetVerification))
            {
                return true;
            }
            return false; 
        }

        /// <summary>
        /// Helper method to find the value for a tag under tag by (specified path)
        /// </summary>
        /// <param name="jsonPath">TagPath under tag</param>
        /// <returns>string value of the result</returns>
        public string ReturnSingleStringValue(string jsonPath)
        {
            // Parses LastResult again instead of using the ticket field, so it also works when
            // called before Execute has set the field.
            var parsedJson = JObject.Parse(Pipeline.LastResult.ToString());
            var valObjects = parsedJson.SelectTokens(jsonPath.ToString())?.Select(s => s as object).ToList();
            if (valObjects == null)
            {
                Log.WarnFormat("Element with jpath {0} not found in document", jsonPath);
                throw new EapItemNotSupportedException();
            }

            // Matched tokens are joined with '|', for example two matches "a" and "b" give "a|b".
            var concatenatedReturn = string.Join("|", valObjects);
            return concatenatedReturn;
        }
    }
}
