/*
 * Builds the JSON body used to set device values. It parses the pipeline's last result into a
 * working ticket, then selects the McoItems requests whose metadata ticket matches the name found
 * through the listForEachItemValue parameter, and rewrites the ticket once for each of them. For
 * every item, SetMcoItemValueToTicket writes the HTTP method into Pipeline.Parameters and places
 * the value by one of several routes: in-place replacement, a dotted-path dictionary, a payload
 * from JsonRest, or a nested dictionary built by AddComplexMcoTicketContent for complex items.
 * CreateDictionaryOfItems and ConstructJsonDictionaryFromJsonpath turn dotted identifiers into
 * nested dictionaries. The ticket field carries the JSON from one item to the next, and its final
 * text is the step result.
 */
using log4net;
using McoTranslation;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelteRo.Pipes;
using McoCommonLib.MCObjectModel;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace MelteRo.Steps
{
    internal class PipelineStepSetMcoValueToJson : PipelineStep
    {

        /// <summary>
        /// Working JSON shared by Execute and SetMcoItemValueToTicket; it is parsed from
        /// LastResult, replaced after each item, and its final value becomes the step result.
        /// </summary>
        private JObject ticket;
        /// <summary>
        /// Attributes of the item being processed; reassigned at the start of every loop pass and
        /// null when the item has none.
        /// </summary>
        private List<McoAttribute> mcoAttributeList;
        private string errorMsg;
        private const string SetOperation = "setOperation";
        private const string HttpPut = "HttpPut";
        private const string HttpPatch = "HttpPatch";
        private const string HttpPost = "HttpPost";
        private INetworkManagerJsonRest jsonRest;

        /// <summary>
        /// Returns the injected client when one was set, otherwise the step's NetworkManager.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }

        /// <summary>
        /// This MCO step performs Set operation on the JSON message.
        /// This Mco step needs to be prepared with the Pipeline.LastResult = '{}' prior to the step being executed.
        /// Precedes any other pipeline step that needs to SetMco.
        /// Operand =  configItemId of the mco to be set
        /// ConfigItemRequest.ValueToSet = Mco value to be set at the configItemId specified in Operand
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            const string nullArg = "ERROR_NULL_PARAMETER:";
            object mcoItemsObj = null, valuesToSet = null, mcovaluesToSetForEachItemCidValue;

            try
            {
                string validationResult;
                // When validation fails, its result text becomes the step result.
                if (!ValidateInput(typeof(string), out validationResult))
                {
                    stepResult = validationResult;
                    return false;
                }

                // get a param from the pipeline dynamically it need to send from the pipeline
                Pipeline.Parameters.TryGetValue("McoItems", out mcoItemsObj);
                //to check listForEachItem:JsonPath
                Pipeline.Parameters.TryGetValue("listForEachItemValue", out mcovaluesToSetForEachItemCidValue);
                // The listForEachItemValue parameter holds the name of a second parameter, and
                // that second parameter holds the ticket name. If the first lookup finds nothing,
                // valuesToSet stays null.
                if (mcovaluesToSetForEachItemCidValue != null)
                    Pipeline.Parameters.TryGetValue((string)mcovaluesToSetForEachItemCidValue, out valuesToSet);

                // A missing McoItems parameter fails the item response with InvalidInput; a
                // missing ticket name gets no such check.
                if (mcoItemsObj == null)
                {
                    stepResult = nullArg + "McoItems";
                    var msg = string.Format("PipelineStep parameter {0} is null.  Input Validation failed.", "McoItems");
                    Log.Error(msg);
                    AddResultDetails(msg);
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }
                List<ConfigItemRequest> mcoItems = (List<ConfigItemRequest>)mcoItemsObj;
                var ticketName = (string)valuesToSet;
                // construct ticket based on the last response which will be a json
                if (Pipeline.LastResult.ToString() == string.Empty)
                {
                    Pipeline.LastResult = "{}";
                }

                ticket = JObject.Parse(Pipeline.LastResult?.ToString());

                // prepopulate all values to ticket
                var allConfigItemsForTicket =
                    mcoItems.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == ticketName);
				// Items are filtered lazily on their metadata ticket equalling ticketName, so a
				// null ticketName selects only items whose Ticket is null; each matching item
				// rewrites the ticket field in turn.
				SetMcoItemValueToTicket(allConfigItemsForTicket);

                stepResult = ticket?.ToString();
                return true;

            }

            catch (JsonReaderException ex)
            {
				// JsonReaderException derives from JsonException, so it has to be caught first;
				// both handlers clear ConditionCode and return LastResult, which may have been
				// defaulted to "{}".
				errorMsg = string.Format("SetMcoValueToJson failed: {0}", ex);
                stepResult = Pipeline.LastResult;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails("LastResult was not in a valid JSON format in PipelineStepSetMcoValueToJson. Caught exception while parsing");
                return false;
            }
            catch (JsonException ex)
            {
                errorMsg = string.Format("SetMcoValueToJson failed: {0}", ex);
                stepResult = Pipeline.LastResult;
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails(string.Format("SetMcoValueToJson failed with JsonException: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Processes items in order, each one rebuilding ticket; a JsonSerializationException
        /// abandons only its own item, which is logged before the loop goes on.
        /// </summary>
        private void SetMcoItemValueToTicket(IEnumerable<ConfigItemRequest> mcoItems)
        {
            // LastResult will not be in the correct format anymore. Using the method to construct this explicitly
            var jsonTicket = null as JToken;
            var extractedToken = null as JToken;
            // Keeps the object that ticket held on entry; ticket is replaced after each item, but
            // the existence checks below keep searching this entry object.
            var updatedJsonTicket = ticket; // maintain a new reference here in order to preserve the ticket locally
            // Shared by every item in this call, so the HttpPatch branch accumulates all patched
            // paths into one payload, e.g. a.b=1 then a.c=2 gives {"a":{"b":1,"c":2}}.
            var httpDataPayload = new Dictionary<string, object>();
            // construct a Json object
            foreach (var mcoItem in mcoItems)
            {
                try
                {
                    object metaObject, isComplexObject, mcoAttributesObject, dynamicUpdateUrlObject, dynamicUpdateSetOperationObject;
                    mcoItem.ConfigItem.Parameters.TryGetValue("McoMetadata", out metaObject);
                    mcoItem.ConfigItem.Parameters.TryGetValue("IsComplex", out isComplexObject);
                    mcoItem.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributesObject);
                    mcoItem.ConfigItem.Parameters.TryGetValue("updateUrlDynamic", out dynamicUpdateUrlObject);
                    mcoItem.ConfigItem.Parameters.TryGetValue("updateSetOperationDynamic", out dynamicUpdateSetOperationObject);
                    mcoAttributeList = mcoAttributesObject as List<McoAttribute>;
                    // Items without McoMetadata are skipped and leave ticket unchanged.
                    if (metaObject == null)
                    {
                        continue;
                    }
                    // get metadata object
                    var mcoData = (McoMetadata)metaObject;

                    //update the method param to HttpPatch or HttpPut or HttpPost based on McoAttribute available in Mco Definition
                    Pipeline.Parameters[SetOperation] = HttpPatch;
                    // HttpPatch is the default, and UseHttpPut wins over UseHttpPostAlways when
                    // both are present; these writes go to the shared Pipeline.Parameters, so
                    // after the loop they hold the last processed item's choice.
                    if (mcoAttributeList!=null)
                    {
                        if (mcoAttributeList.Contains(McoAttribute.UseHttpPut))
                            Pipeline.Parameters[SetOperation] = HttpPut;
                        else if (mcoAttributeList.Contains(McoAttribute.UseHttpPostAlways))
                            Pipeline.Parameters[SetOperation] = HttpPost;
                    }

                    //update the url and setOperation
                    if(dynamicUpdateUrlObject!=null)
                    {
                        // A dynamic URL replaces the pipeline url, and only when one is present
                        // may a dynamic set operation override the method chosen above.
                        Pipeline.Parameters["url"] = dynamicUpdateUrlObject;
                        if (dynamicUpdateSetOperationObject != null)
                            Pipeline.Parameters[SetOperation] = dynamicUpdateSetOperationObject;
                    }

                    //Check if Mco is a collection or not.
                    var isCollection = !(isComplexObject == null)
                    && Convert.ToBoolean(isComplexObject);

                    // Capabilities must hold ValueType; the cast result decides the collection
                    // handling below.
                    var jsonType = (ValueType)mcoData.Capabilities["ValueType"];

                    // get the collection type - collectionSet. It needs special handling
                    var setCollectionType = isCollection && jsonType == ValueType.McoCollectionSet;

                    //get identifier
                    var jsonPath = mcoData.Identifier.Id;

                    if (setCollectionType)
                    {
                        // Ensures a dot exists for the cut in the lookup below: "a.b" becomes
                        // "a.b." and is looked up as "a.b", and "a" becomes "a." and is looked up
                        // as "a".
                        jsonPath = jsonPath.LastIndexOf('.') != 0 ? jsonPath + '.' : jsonPath;
                    }
                    // check for McoAttribute.UseConsecutiveGet 
                    if (mcoAttributeList != null && mcoAttributeList.Contains(McoAttribute.UseConsecutiveGet))
                    {
                        // Keeps only the last |-separated segment, e.g. "x.y|net.ip" becomes
                        // "net.ip".
                        jsonPath = jsonPath == null ? jsonPath : jsonPath.Split('|').Last();
                    }

                    // extract the data
                    if (mcoAttributeList != null && mcoAttributeList.Contains(McoAttribute.ExtractJsonTokens))
                    {
                        // With ExtractJsonTokens, the existence check uses the joined text of all
                        // matches in LastResult rather than a token from the ticket.
                        extractedToken = ReturnSingleStringValue(jsonPath);
                    }
                    else
                    {
                        extractedToken = setCollectionType
                                         ? updatedJsonTicket.SelectToken(jsonPath.Substring(0, jsonPath.LastIndexOf('.')))
                                         : updatedJsonTicket.SelectToken(jsonPath);
                    }

                    // An item whose path is not found is skipped unless it carries
                    // UseExactJsonValueToSet, ReturnNullAsEmpty or UseHttpPut, or its path is the
                    // NoTicket:NoIdentifier marker; without an attribute list, only the marker
                    // keeps it.
                    if (extractedToken == null && (mcoAttributeList == null ||
                        (!mcoAttributeList.Contains(McoAttribute.UseExactJsonValueToSet) 
                        && !mcoAttributeList.Contains(McoAttribute.ReturnNullAsEmpty) && !mcoAttributeList.Contains(
                       McoAttribute.UseHttpPut))) && !jsonPath.Equals("NoTicket:NoIdentifier"))
                    {
                        continue;
                    }
                    // Simple items take the first matching branch, in this order: exact value,
                    // token extraction, HttpPatch dictionary, in-place replacement of an existing
                    // token, or a payload from JsonRest.
                    if (!isCollection)
                    {
                        // get the constructed ticket. Note token might be null
                        //  if the mco attribute is UseExactJsonValueToSet, the json path type will return a plain Mco value.
                        if (mcoAttributeList != null && mcoAttributeList.Contains(McoAttribute.UseExactJsonValueToSet))
                        {
                            // The result keeps only the first path segment: for "net.ip", the
                            // current "net" member is copied into a new object, so the outcome
                            // holds just {"net":...} with ip replaced, and reparsing its text
                            // gives a copy that leaves ticket untouched.
                            JToken plainMcoValue = jsonPath.IndexOf('.') < 0 ? ticket.SelectToken(jsonPath) : ticket.SelectToken(jsonPath.Substring(0, jsonPath.IndexOf('.')));
                            JObject tempMcoItem = new JObject();
                            string itemName = jsonPath.IndexOf('.') < 0 ? jsonPath : jsonPath.Substring(0, jsonPath.IndexOf('.'));
                            tempMcoItem[itemName] = plainMcoValue;
                            JToken tempJsonTicket = JObject.Parse(tempMcoItem.ToString());
                            // A path the copy does not hold yet is built into it first (null at its
                            // end), so the value lands at its path.
                            if (tempJsonTicket.SelectToken(jsonPath) == null)
                                ((JObject)tempJsonTicket).Merge(JObject.FromObject(ConstructJsonDictionaryFromJsonpath(jsonPath)));
                            // The value is written as its string form, so numbers and booleans
                            // become JSON strings.
                            tempJsonTicket.SelectToken(jsonPath).Replace(mcoItem.Value.ToString());
                            jsonTicket = tempJsonTicket;
                        }
                        else if (mcoAttributeList != null && mcoAttributeList.Contains(McoAttribute.ExtractJsonTokens))
                        {
                            // The item value must be an enumerable of objects; null entries are
                            // dropped before the array is built.
                            var contentToReplace = mcoItem.Value as IEnumerable<object>;
                            var contentCount = contentToReplace.Count();
                            // Create a new JsonArray with the contentToReplace
                            var jsonArray = new JArray();
                            // Strips trailing '[', '*' and ']' characters, so "net.list[*]"
                            // becomes "net.list", and each token at that path in ticket is
                            // replaced by the new array.
                            var jsonpathTrimmed = jsonPath.TrimEnd(new[] { '[', '*', ']' });
                            // Adding all the required json values to the array
                            contentToReplace.ToList().ForEach(item =>
                            {
                                if (item != null)
                                {
                                    jsonArray.Add(item);
                                }
                            });

                            // Fetching all the json tokens matching the provided jsonpath
                            foreach (var jToken in ticket.SelectTokens(jsonpathTrimmed))
                            {
                                jToken.Replace(jsonArray);
                            }

                            jsonTicket = ticket;
                        }
                        else if (Pipeline.Parameters[SetOperation].Equals(HttpPatch))
                        {
                            // Adds the value under its dotted path in the shared payload;
                            // jsonTicket becomes the whole payload so far, not just this item.
                            CreateDictionaryOfItems(jsonPath.ToString().Split('.'), 0, mcoItem.Value, httpDataPayload);
                            jsonTicket = JsonConvert.SerializeObject(httpDataPayload);
                        }
                        else if (ticket.SelectToken(jsonPath.ToString()) != null)
                        {
                            // An existing token is replaced in place with the value's string form,
                            // and the rest of the ticket is kept.
                            ticket.SelectToken(jsonPath).Replace(mcoItem.Value.ToString());
                            jsonTicket = ticket;
                        }
                        else
                        {
                            // When the path is absent and the method is not HttpPatch, the body is
                            // built by JsonRest from the current ticket, the value, the path and
                            // index 0, then serialized.
                            var dataPayload = JsonRest.FramePayloadForPut(ticket, mcoItem.Value.ToString(), jsonPath, 0);
                            jsonTicket = JsonConvert.SerializeObject(dataPayload);
                        }
                    }
                    else
                    {
                        // Stores the constructed ticket of the complex object.
                        var retrieveConstructedTicket = new List<Dictionary<string, object>>();
                        // construct the Mco object from metadata, Mco value and Mco Type
                        retrieveConstructedTicket = AddComplexMcoTicketContent(new Mco(mcoItem.ConfigItem.ConfigItemId,
                                                                                       mcoItem.ConfigItem.Value, McoType.Complex)
                        {
                            Metadata = mcoData,
                            McoAttributes = mcoAttributeList
                        }, (ValueType)mcoData.Capabilities["ValueType"],
                        new Dictionary<string, object>(), null);

                        // Wrapping only if the mco is a set that has meta data information
                        if (jsonType.Equals(ValueType.McoSet) && !jsonPath.Equals("NoTicket:NoIdentifier"))
                        {
                            // Merge only if UseExactJsonValueToSet attribute is not present.
                            if (mcoAttributeList == null || !mcoAttributeList.Contains(McoAttribute.UseExactJsonValueToSet))
                            {
                                // Sets with a real identifier are wrapped under the full
                                // identifier, e.g. Id "wlan" gives {"wlan":{...}}; only the first
                                // constructed dictionary is kept.
                                string metaIdSegment = mcoData.Identifier.Id;

                                retrieveConstructedTicket = new List<Dictionary<string, object>>() { new Dictionary<string, object>() { { metaIdSegment, retrieveConstructedTicket.FirstOrDefault() } } };
                            }
                        }

                        // retrieve the constructed ticket
                        jsonTicket = JsonConvert.SerializeObject(
                              setCollectionType
                            ? (retrieveConstructedTicket.Count == 1
                            ? retrieveConstructedTicket.FirstOrDefault()
                            : (object)retrieveConstructedTicket) // unless a Mco of type collection contains exactly one child, send on the whole construct.
                            : retrieveConstructedTicket.FirstOrDefault()); // else Json path is for single item.
                    }

                    // ticket becomes only the JSON just built, so the next item and the final step
                    // result see this item's output in place of the earlier ticket; for HttpPatch
                    // that output already includes all earlier patched items.
                    ticket = JObject.Parse(jsonTicket != null ? jsonTicket.ToString() : null);
                    // if McoAttribute.ReturnChildAsArray
                    // generic return of a single Mco as an array
                    if (mcoAttributeList != null && mcoAttributeList.Contains(McoAttribute.ReturnChildAsArray))
                    {
                        // Wraps the value at the identifier in a one-element array, under a
                        // top-level key equal to the full identifier: {"x":5} becomes {"x":[5]}.
                        Dictionary<string, object> returnChildAsArray = new Dictionary<string, object>();
                        JArray jarray = new JArray();
                        JToken childMco = ticket.SelectToken(mcoData.Identifier.Id);
                        jarray.Add(childMco);
                        returnChildAsArray.Add(mcoData.Identifier.Id, jarray);
                        var jsonArray = JsonConvert.SerializeObject(returnChildAsArray);
                        ticket = JObject.Parse(jsonArray);
                    }

                }
                catch (JsonSerializationException ex)
                {
                    // Only this item is abandoned; ConditionCode is cleared and the loop moves on
                    // to the next item.
                    errorMsg = string.Format("The method SetMcoItemValueToTicket in SetMcoValueToJson failed: {0}", ex);
                    Pipeline.ConditionCode = false;
                    Log.Error(errorMsg);
                    AddResultDetails(string.Format("SetMcoValueToJson failed with JsonSerializationException: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
            }
        }

		/// <summary>
		/// Walks the path one segment per call, reusing inner dictionaries that exist and creating
		/// missing ones: ["a","b","c"] with 7 on an empty dictionary gives {"a":{"b":{"c":7}}}. The
		/// last segment overwrites any value already there, and an intermediate key holding a
		/// non-dictionary value fails the cast.
		/// </summary>
		public void CreateDictionaryOfItems(string[] pathElements, int keyIndex, object value, IDictionary<string, object> setTicketDict)
		{
			string key = pathElements[keyIndex];
			if (pathElements.Length > keyIndex + 1)
			{
				object innerObject;
				IDictionary<string, object> innerDictionary;
				if (setTicketDict.TryGetValue(key, out innerObject))
				{
					innerDictionary = (IDictionary<string, object>)innerObject;
				}
				else
				{
					innerDictionary = new Dictionary<string, object>();
					setTicketDict[key] = innerDictionary;
				}
				CreateDictionaryOfItems(pathElements, keyIndex + 1, value, innerDictionary);
			}
			else
			{
				setTicketDict[key] = value;
			}
		}

		/// <summary>
		/// Searches the pipeline's LastResult, not the working ticket, and joins the text of every
		/// match with "|": matches 1 and "b" give "1|b", and no match gives an empty string.
		/// </summary>
		public string ReturnSingleStringValue(string jsonPath)
        {
            JObject jObject = JObject.Parse(Pipeline.LastResult.ToString());
            var values = jObject.SelectTokens(jsonPath.ToString())?.Select(s => s).ToList<object>();
            if (values == null)
            {
                Log.WarnFormat("Element with jpath {0} not found in document", jsonPath);
                return null;
            }
            return string.Join("|", values);
        }
        /// <summary>
        /// This method checks for the valueTypes of the individual MCO and tries to construct tickets based on the same.
        /// </summary>
        /// <param name="mco">Mco which need to be operated</param>
        /// <param name="mcoValueType">valueType enum value which specifies the type of the mco </param>
        /// <param name="parentElement">Ticket which need to be updated based on the mco.</param>
        /// <param name="selectorDictionary">Dictionary of selector Mcos</param>
        /// <param name="jsonpaths"></param>
        /// <returns>Returns the dictionary ticket of the mco.</returns>
        private List<Dictionary<string, object>> AddComplexMcoTicketContent(Mco mco,
                                                             ValueType mcoValueType,
                                                             Dictionary<string, object> parentElement,
                                                             IDictionary<string, string> selectorDictionary = null, string jsonpaths = null)
        {
            // Builds the dictionary form of one complex item according to its value type and
            // returns it as a list; value types the switch does not handle return an empty list.
            List<Dictionary<string, object>> constructedTicket = new List<Dictionary<string, object>>(), mcocollectionSetList;
            Dictionary<string, object> mcoCollectionSetDictionary, mcoSetDict;
            Dictionary<string, object> element;

            try
            {
                string mcoValueTypeName;

                switch (mcoValueType)
                {
                    case ValueType.McoCollectionSet:
                        // The collection is keyed by the last identifier segment, e.g. "net.lans"
                        // gives "lans".
                        mcoCollectionSetDictionary = new Dictionary<string, object>();
                        // get the json type to construct the ticket based on the mco type
                        mcoValueTypeName = (mco.Metadata.Identifier.Id.Split('.')).Last();

                        // The value must be an enumerable; names from SelectorMcos become keys
                        // with empty values (a duplicate name throws), and that one dictionary is
                        // passed to every element below.
                        IEnumerable<object> valueCollectionSet = mco.Value as IEnumerable<object>;

                        // To create dictionary for Collection based as type 5-MCO_VTYPE_COLLECTION_SET
                        selectorDictionary = mco.Metadata.Capabilities["SelectorMcos"] == null ? null : ((System.Collections.IList)mco.Metadata.Capabilities["SelectorMcos"]).Cast<string>().ToList().ToDictionary(key => key, key => string.Empty);
                        mcocollectionSetList = new List<Dictionary<string, object>>();

                        if (valueCollectionSet == null)
                        {
                            return new List<Dictionary<string, object>>();
                        }
                        element = new Dictionary<string, object>();
                        // Each element is built as a McoSet with the same metadata, and its
                        // dictionaries are appended in order.
                        valueCollectionSet.ToList().ForEach(mcoList =>
                        {
                            element = ConstructJsonDictionaryFromJsonpath(mcoValueTypeName);

                            var valuePerLan = AddComplexMcoTicketContent(
                                                          new Mco(mco.Name, mcoList, mco.Type)
                                                          {
                                                              Metadata = mco.Metadata
                                                          },
                                                          ValueType.McoSet, element, selectorDictionary).ToList();
                            valuePerLan.ForEach(
                                        val => { mcocollectionSetList.Add(val); });
                        });

                        // With UseExactJsonValueToSet the caller gets one dictionary per element
                        // instead of a single dictionary such as {"lans":[e1,e2]}.
                        if (mco.McoAttributes != null && mco.McoAttributes.Contains(McoAttribute.UseExactJsonValueToSet))
                        {
                            constructedTicket = mcocollectionSetList;
                        }
                        else
                        {
                            // The list sits under the last segment of the identifier, the key
                            // each element was built with; an empty collection gives an empty list.
                            mcoCollectionSetDictionary.Add(mcoValueTypeName, mcocollectionSetList);

                            constructedTicket.Clear();
                            constructedTicket.Add(mcoCollectionSetDictionary);
                        }
                        break;

                    case ValueType.McoCollection:
                        // Each element must be an Mco; only its Value is kept, so the result looks
                        // like {"dns":[v1,v2]} with no per-element keys.
                        IEnumerable<object> valueCollection = mco.Value as IEnumerable<object>;
                        if (valueCollection == null)
                        {
                            return new List<Dictionary<string, object>>();
                        }

                        var jsonArray = new JArray();
                        mcoCollectionSetDictionary = new Dictionary<string, object>();

                        mcoValueTypeName = (mco.Metadata.Identifier.Id.Split('.')).Last();

                        valueCollection.ToList().ForEach(submcoObj =>
                        {
                            var submco = (Mco)submcoObj;
                            // Retrieves all values without the key - CollectionType.
                            jsonArray.Add(submco.Value);
                        });

                        mcoCollectionSetDictionary.Add(mcoValueTypeName, jsonArray);
                        constructedTicket.Add(mcoCollectionSetDictionary);
                        break;

                    case ValueType.McoSet:
                        mcoSetDict = new Dictionary<string, object>();

                        // Each child Mco places its value by its own identifier; children with a
                        // null or empty identifier get no skeleton and are skipped.
                        IEnumerable<object> valueSet = mco.Value as IEnumerable<object>;
                        var mcoValue = (mco.Metadata.Identifier.Id.Split('.')).Last();

                        if (valueSet == null)
                        {
                            return new List<Dictionary<string, object>>();
                        }

                        // loop through the child mco items of the Set
						foreach (Mco subMco in valueSet)
						{

                            // A complex child is built with its own value type, read from its
                            // metadata.
                            mcoValueType = (ValueType)subMco.Metadata.Capabilities["ValueType"];

							var tempElement1 = ConstructJsonDictionaryFromJsonpath(subMco.Metadata.Identifier.Id);
							string jsonPath = subMco.Metadata.Identifier.Id;

							// Selector children record their identifier; because the dictionary is
							// shared across the elements of a collection set, later elements
							// overwrite earlier ones.
							if (selectorDictionary != null)
							{
								if (selectorDictionary.ContainsKey(subMco.Name))
								{
									selectorDictionary[subMco.Name] = subMco.Metadata.Identifier.Id;
								}
							}
							if (tempElement1 != null)
                            {
                                //add non-complex mco to subMcoDict
                                if ((int)subMco.Type != (int)McoType.Complex)
                                {
                                    // Simple children with dotted ids nest, e.g. "ip.addr"=x and
                                    // "ip.mask"=y give {"ip":{"addr":x,"mask":y}}; a
                                    // single-segment id is added directly, and a repeated one
                                    // throws.
                                    if (jsonPath.Split('.').Count() > 1)
                                    {
                                        CreateDictionaryOfItems(jsonPath.Split('.'), 0, subMco.Value, mcoSetDict);
                                    }
                                    else
                                    {
                                        mcoSetDict.Add(tempElement1.Last().Key, subMco.Value);
                                    }
                                }
                                else
                                {
                                    var constructedComplexMcoContent = new List<Dictionary<string, object>>();

                                    // Constructing the contents of the complex mco with the appropriate json ticket.
                                    constructedComplexMcoContent = AddComplexMcoTicketContent(subMco, mcoValueType, tempElement1, jsonpaths: jsonpaths);

                                    // A complex child's result is merged flat when its skeleton
                                    // starts with the marker key, or when the result already has
                                    // the first segment as a key; otherwise it is nested under
                                    // that segment. For example, Id "dns" giving {"dns":[...]}
                                    // merges flat, while Id "dns.servers" giving {"servers":[...]}
                                    // nests as {"dns":{"servers":[...]}}. Flat merging uses Add,
                                    // so a key already present throws.
                                    if (tempElement1.First().Key.Equals("NoTicket:NoIdentifier") || constructedComplexMcoContent.FirstOrDefault().Keys.Contains(tempElement1.First().Key))
                                    {
                                        constructedComplexMcoContent.FirstOrDefault().ToList().ForEach(x => mcoSetDict.Add(x.Key, x.Value));
                                    }
                                    else
                                    {
                                        mcoSetDict.Add(tempElement1.First().Key, constructedComplexMcoContent.FirstOrDefault());
                                    }
                                }
                            }
                        }

                        constructedTicket.Add(mcoSetDict);
                        break;
                }

                return constructedTicket;
            }

            catch (JsonException ex)
            {
                // Every recursion level logs and rethrows; SetMcoItemValueToTicket's per-item
                // handler catches the exception only when it is a JsonSerializationException, and
                // otherwise Execute's JsonException handler makes the step return false.
                errorMsg = string.Format("The method AddComplexMcoTicketContent in SetMcoValueToJson failed: {0}", ex);
                Pipeline.ConditionCode = false;
                Log.Error(errorMsg);
                AddResultDetails(string.Format("The method AddComplexMcoTicketContent in SetMcoValueToJson failed: {0}", ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                throw;
            }
        }
        /// <summary>
        /// Builds a nested skeleton with a null leaf from a dotted path: "a.b.c" gives
        /// {"a":{"b":{"c":null}}} and "a" gives {"a":null}; null or empty input with no parent
        /// gives null.
        /// </summary>
        private Dictionary<string, object> ConstructJsonDictionaryFromJsonpath(string jsonPath, Dictionary<string, object> parentElement = null)
        {
            Dictionary<string, object> element;
            while (true)
            {
                if (String.IsNullOrEmpty(jsonPath))
                {
                    return parentElement;
                }

                // Splits off the first segment; the remainder is empty once no dot is left.
                string key = (jsonPath.Contains('.')) ? jsonPath.Substring(0, jsonPath.IndexOf('.')) : jsonPath;
                jsonPath = (jsonPath.Contains('.')) ? jsonPath.Substring(jsonPath.IndexOf('.') + 1) : string.Empty;
                
                element = new Dictionary<string, object>();
                element.Add(key, null);

                // In a top-level call the first segment becomes the root and the loop takes the
                // next one; a recursive call stops at once with its one-key element.
                if (parentElement == null)
                {
                    parentElement = element;
                    continue;
                }

                break;
            }

            // The dictionary for the next segment is built recursively and hung under the parent's
            // single key, so for "a.b.c" the root {"a":null} receives {"b":{"c":null}}; at the end
            // of the path the recursion returns the leaf element unchanged.
            parentElement[parentElement.Last().Key] = ConstructJsonDictionaryFromJsonpath(jsonPath, element);
            return parentElement;
        }
    }
}
