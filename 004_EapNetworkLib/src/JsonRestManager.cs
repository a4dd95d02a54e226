/*
 * Reads and writes device settings over JSON REST, keeping two per-host caches. Reads pass through
 * GetSettingValue, which checks pending writes in clientCache, then fetched documents in
 * deviceCache, and only then calls Get against the device. Writes are only queued by
 * SetSettingValue; nothing reaches the device until WriteBackCache runs for the host.
 * WriteBackCache groups the queued settings by GetSettingDocumentId, builds one body per group
 * (raw value, merged PUT document or sparse dotted-path document), sends it through Set and then
 * verifies every queued setting. GetJsonRestUrl and GetCloudProxy turn the host address into a
 * direct, smart-device or cloud URL and an optional proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml;
using EapXmlRepository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EapNetworkLib
{
    public class JsonRestManager : Manager, IJsonRestManager
    {
        /// <summary>
        /// Documents fetched from devices, keyed by host and then by GetDeviceCacheKey, so settings
        /// that share URI, credentials, get ticket and selector values reuse one GET.
        /// GetSettingValue fills it, GenerateSetJsonTicket and WriteBackCache read it, and
        /// WriteBackCache clears the host's entries before and after each group it sends.
        /// </summary>
        private Cache2<string, string, JToken> deviceCache;
        /// <summary>
        /// Settings queued by SetSettingValue, keyed by host and then by setting Id.
        /// GetSettingValue answers from here first, so a queued value reads back before it is
        /// written; WriteBackCache takes the host's entries and clears them.
        /// </summary>
        private Cache2<string, string, JsonRestSetting> clientCache;
        private readonly IEapWebClientFactory httpClientFactory;

        /// <summary>
        /// The factory is optional; passing null uses a new EapWebClientFactory, so callers can
        /// supply their own client factory.
        /// </summary>
        public JsonRestManager(IEapWebClientFactory eapWebClientFactory = null)
        {
            deviceCache = new Cache2<string, string, JToken>();
            clientCache = new Cache2<string, string, JsonRestSetting>();
            httpClientFactory = eapWebClientFactory ?? new EapWebClientFactory();
        }

        /// <summary>
        /// Only the fetched documents for this host are dropped; settings queued in clientCache
        /// stay pending.
        /// </summary>
        public void ClearCache(DeviceAddress device)
        {
            deviceCache.Clear(device.HostAddress);
        }

        /// <summary>
        /// Drops fetched documents for every host; queued settings are kept.
        /// </summary>
        public void ClearCache()
        {
            deviceCache.Clear();
        }

        /// <summary>
        /// The cast throws InvalidCastException for a Setting that is not a JsonRestSetting.
        /// </summary>
        public override string GetSettingValue(DeviceAddress device, Setting setting)
        {
            return GetSettingValue(device, (JsonRestSetting)setting);
        }

        public override void SetSettingValue(DeviceAddress device, Setting setting)
        {
            SetSettingValue(device, (JsonRestSetting)setting);
        }

        /// <summary>
        /// Returns the ticket as a dictionary with value inserted at the dotted jpath, creating
        /// missing levels. Example: ticket {"a":{"b":1}}, jpath "a.c", value 5: "a" exists, so
        /// jpath becomes "c" and the method recurses into {"b":1}, adds c=5 and gives
        /// {"a":{"b":1,"c":5}}. An existing segment's value must be JSON object text, because it is
        /// re-read with JObject.Parse.
        /// </summary>
        public object FramePayloadForPut(JToken ticket, object value, string jpath, int pathIndex)
        {
            Dictionary<string, object> setTicketDict = new Dictionary<string, object>();
            Dictionary<string, object> valueAddItem = new Dictionary<string, object>();

            // ToObject converts only the top level; nested objects stay JObject values, which is
            // why the recursion below re-parses them from their text.
            setTicketDict = ticket.ToObject<Dictionary<string, object>>();

            try
            {
                string[] keys = jpath.Split('.');
                int keyslength = keys.Length;
                // A single segment is the leaf at this level; valueAddItem then holds exactly one
                // pair built by AddItemsToDictionary.
                if (keyslength == 1)
                {
                    AddItemsToDictionary(keys, 0, value, valueAddItem);
                    var jsonArray = new JArray();
                    var pair = valueAddItem.FirstOrDefault();
                    // A wildcard leaf takes a '|'-separated value as array items. Example: jpath
                    // "hosts[*]" with value "x|y" stores ["x","y"] under "hosts", replacing any
                    // existing entry, since the indexer is used rather than Add.
                    if (pair.Key.ToString().Contains("[*]"))
                    {
                        pair = valueAddItem.FirstOrDefault();
                        pair.Value.ToString().Split('|').ToList().ForEach(item =>
                        {
                            if (item != null)
                            { 
                                jsonArray.Add(item);
                            }
                        });
                        pair = valueAddItem.FirstOrDefault();
                        string key = pair.Key.ToString().Split('[')[0];
                        setTicketDict[key] = jsonArray;
                    }
                    else
                    {
                        // Dictionary.Add throws ArgumentException if the key is already present at
                        // this level.
                        setTicketDict.Add(valueAddItem.FirstOrDefault().Key, valueAddItem.FirstOrDefault().Value);
                    }

                    return setTicketDict;
                }

                // Every branch returns, so only the first segment is examined: present means
                // descend, absent means build the rest here.
                foreach (string key in keys)
                {
                    object jj;
                    if (setTicketDict.TryGetValue(key, out jj))
                    {
                        jpath = jpath.Replace(key + ".", "");
                        // pathIndex grows with each level, and the returned dictionary replaces
                        // the nested object under the same key.
                        setTicketDict[key] = FramePayloadForPut(JObject.Parse(jj.ToString()), value, jpath, ++pathIndex);
                        return setTicketDict;
                    }
                    else
                    {
                        // At the top level the whole dotted path is missing, so it is added as one
                        // nested branch built from keys[0] onward.
                        if (pathIndex == 0)
                        {
                            AddItemsToDictionary(keys, 0, value, valueAddItem);
                            setTicketDict.Add(valueAddItem.FirstOrDefault().Key, valueAddItem.FirstOrDefault().Value);
                            return setTicketDict;

                        }
                        // At depth greater than zero, keys holds only the remaining segments,
                        // so the new branch starts at the first of them.
                        AddItemsToDictionary(keys, 0, value, valueAddItem);
                        setTicketDict.Add(valueAddItem.FirstOrDefault().Key, valueAddItem.FirstOrDefault().Value);
                        return setTicketDict;
                    }
                }

                return setTicketDict;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Validates the set parameters, skips the write when the current value already matches,
        /// and otherwise queues the setting; WriteBackCache does the sending.
        /// </summary>
        public void SetSettingValue(DeviceAddress device, JsonRestSetting setting)
        {
            ValidateJsonRestSetParameters(device, setting);

            if (!setting.AlwaysSet)
            {
                // This read may hit clientCache, deviceCache or the device, and in the last two
                // cases stores the document in deviceCache.
                string currentValue = GetSettingValue(device, setting);
                Log.DebugFormat("JsonRest.SetSettingValue: Requested value = {0}, current value = {1}", setting.ObfuscateLogValue(setting.Value), setting.ObfuscateLogValue(currentValue));

                // The comparison is case-sensitive and exact; multi-valued nodes read back as
                // '|'-joined text, so only a value in that same form counts as already set.
                if (currentValue != null && currentValue.Equals(setting.Value))
                {
                    Log.DebugFormat("JsonRest.SetSettingValue ({0},{1}) = {2} (already set)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
                    return;
                }
            }
            else
            {
                Log.DebugFormat("JsonRest.SetSettingValue ({0},{1}) = {2} (always set)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
            }
            
            // NOTE: This puts each setting one at a time into the queue.  The WriteBackCache() function will figure out
            //       the resource URIs that are unique by combining the Uri + additional hints (tickets and/or filters)
            //       from all the settings related to that resource URI to generate the document that must be updated.
            clientCache.Add(device.HostAddress, setting.Id, setting);
            Log.DebugFormat("JsonRest.SetSettingValue ({0},{1}) = {2} (cached)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(setting.Value));
        }

        /// <summary>
        /// Example: UriPath "/cdm/x", admin user "u" and password "p" give "/cdm/x.u.p"; a get
        /// ticket appends ".Package.Document" and selectors append their values joined by '.'.
        /// </summary>
        public string GetDeviceCacheKey(JsonRestSetting setting)
        {
            // This function generates a device cache key based on several unique data items from a JsonRestSetting
            // object in order to allow more cache hits, reducing the number of GET calls (slowly) to the device.

            // NOTE: If new secondary unique identifiers are implemented in the future, they must be added to this
            //       function in order for the setting to generate a unique cache key.
            string cacheKey = $"{setting.UriPath}.{setting.DeviceCredentials.AdminUserName}.{setting.DeviceCredentials.AdminPassword}";

            if (setting.GetTicketId != null)
            {
                TicketId ticketId = new TicketId(setting.GetTicketId);
                cacheKey = $"{cacheKey}.{ticketId.Package}.{ticketId.Document}";
            }

            // Only selector values go into the key, not their names, in the order the collection
            // enumerates them.
            if (setting.Selectors.Count > 0)
            {
                cacheKey = $"{cacheKey}.{string.Join(".", setting.Selectors.Values.ToArray())}";
            }

            return cacheKey;
        }

        /// <summary>
        /// Returns the text of every token matching jpath, joined by '|', or null when nothing
        /// matches. Example: {"a":[{"n":"x"},{"n":"y"}]} with "a[*].n" gives "x|y".
        /// </summary>
        public string GetJsonNodeValue(string document, string jpath)
        {
            IList<dynamic> root = null;
            try
            {
                JToken apcDoc = JToken.Parse(document) as JToken;
                // The first parse only tells object from array; a scalar root matches neither
                // branch, leaves root null and returns null with a warning.
                if (apcDoc is JObject)
                {
                    // DateParseHandling.None keeps date-like strings as their original text
                    // instead of turning them into DateTime values that would print in another
                    // format.
                    var joDoc = JsonConvert.DeserializeObject<JObject>(document, new JsonSerializerSettings
                    {
                        DateParseHandling = DateParseHandling.None
                    });
                    root = joDoc.SelectTokens(jpath)?.Select(s => (dynamic)s).ToList();
                }
                else if (apcDoc is JArray)
                {
                    var aoDoc = JsonConvert.DeserializeObject<JArray>(document, new JsonSerializerSettings
                    {
                        DateParseHandling = DateParseHandling.None
                    });
                    root = aoDoc.SelectTokens(jpath)?.Select(s => (dynamic)s).ToList();
                }

                if (root == null || root.Count == 0)
                {
                    Log.WarnFormat("Element with jpath {0} not found in document", jpath);
                    return null;
                }

                          
                // Each token becomes text through its ToString: a scalar gives its value text and
                // an object or array gives indented JSON.
                return string.Join("|", root);
            }                
            catch (JsonException e)
            {
                // Log the JSON error returned from SelectToken()
                Log.Error(String.Format("JsonRest.GetJsonNodeValue failed to select token {0} with exception = {1}", jpath, e));
                throw e;
            }
        }
        /// <summary>
        /// Validate that the JsonRest Get required Parameters are set.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        private void ValidateJsonRestGetParameters(DeviceAddress device, JsonRestSetting setting)
        {
            Validate(device, new JsonRestSettingException("Device address not specified."));
            Validate(setting, new JsonRestSettingException("JsonRest setting not specified."));
            Validate(setting.Scheme, new JsonRestSettingException("JsonRest setting Scheme not specified."));
            Validate(setting.UriPath, new JsonRestSettingException("JsonRest setting UriPath not specified."));
            Validate(setting.Jpath, new JsonRestSettingException("JsonRest setting Xpath not specified."));
        }

        /// <summary>
        /// Validate that the JsonRest Set required Parameters are set.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        private void ValidateJsonRestSetParameters(DeviceAddress device, JsonRestSetting setting)
        {
            // Set validation is the get validation plus a value and a set operation that can
            // write.
            ValidateJsonRestGetParameters(device, setting);
            Validate(setting.Value, new JsonRestSettingException("JsonRest setting Value not specified."));
            ValidateSetOperation(setting.SetOperation);
        }

        private void ValidateSetOperation(JsonRestOperationType setOperation)
        {
            // Only read-style operations are rejected; Delete, Patch, Post, Put and any other
            // value pass, and GetHttpMethodForSet maps unlisted ones to PATCH.
            if (setOperation == JsonRestOperationType.HttpGet ||
                setOperation == JsonRestOperationType.HttpHead ||
                setOperation == JsonRestOperationType.HttpOptions)
            {
                ThrowExceptionMessageWithLogging(new JsonRestSettingException("Operation type " + setOperation.ToString() + " is not supported in Set()."));
            }
        }

        /// <summary>
        /// Gives the grouping key WriteBackCache uses, so settings with equal ids go to the device
        /// in one request. Example: UriPath "/cdm/a", a set ticket with Package P and Document D,
        /// and selectors {id:3} give "/cdm/a.P.D:id-3".
        /// </summary>
        public string GetSettingDocumentId(JsonRestSetting setting)
        {
            // Generate a unique identifier for a document using additional hints (tickets and/or filters)
            // and the endpoint.
            string documentId = setting.UriPath;

            // Without a set ticket only UriPath counts and selectors are ignored; this uses
            // SetTicketId, whereas GetDeviceCacheKey uses GetTicketId.
            if (setting.SetTicketId != null)
            {
                TicketId ticketId = new TicketId(setting.SetTicketId);
                documentId = $"{setting.UriPath}.{ticketId.Package}.{ticketId.Document}";

                if (setting.Selectors.Count > 0)
                {
                    documentId = $"{documentId}:{string.Join(":", setting.Selectors.Select(kvp => $"{kvp.Key}-{kvp.Value}").ToArray())}";
                }
            }

            return documentId;
        }

        /// <summary>
        /// Builds the body for one document group, in a mode chosen by the first setting's
        /// SetOperation: PUT merges every setting into the full device document, and any other
        /// operation builds a sparse document from the dotted paths. The text serialized after the
        /// last setting is returned; on JsonSerializationException the error is logged and the last
        /// text produced, initially empty, is returned.
        /// </summary>
        public string GenerateSetJsonTicket(DeviceAddress device, List<JsonRestSetting> jsonRestSettings)
        {
            // Handle special cases first
            if (jsonRestSettings?.Count == 0)
            {
                return null;
            }
            JsonRestSetting firstSetting = jsonRestSettings.FirstOrDefault();

            Dictionary<string, object> setTicketDict = new Dictionary<string, object>();
            string jsonTicketDoc = String.Empty;

            try
            {
                Dictionary<string, string> additionalValues = new Dictionary<string, string>();
                Dictionary<string, string> removeHintValues = new Dictionary<string, string>();
                JToken existingDoc = null;
                foreach (JsonRestSetting setting in jsonRestSettings)
                {
                    if (setting.AdditionalHintValues.Count() > 0)
                    {
                        foreach (var pair in setting.AdditionalHintValues)
                        {
                            // Add throws ArgumentException when two settings in the group carry
                            // the same additional hint key, whereas remove hints are overwritten
                            // so the last one wins. Hints gathered so far are applied again on
                            // each later setting.
                            additionalValues.Add(pair.Key, pair.Value);
                        }
                    }

                    if (setting.RemoveHintValues.Count() > 0)
                    {
                        foreach (var pair in setting.RemoveHintValues)
                        {
                            removeHintValues[pair.Key] = pair.Value;
                        }
                    }

                    // The mode comes from the first setting, so every setting in the group follows
                    // it.
                    if (firstSetting.SetOperation == JsonRestOperationType.HttpPut)
                    {
                        // Once existingDoc holds a document, later settings reuse it, so each
                        // setting's change builds on the previous ones.
                        existingDoc = existingDoc != null ? existingDoc : deviceCache.Find(device.HostAddress, GetDeviceCacheKey(setting)); ;

                        if (existingDoc == null)
                        {
                            // Get fetches from the device but does not add the result to
                            // deviceCache.
                            existingDoc = Get(device, setting);
                        }

                        var tokens = existingDoc.SelectTokens(setting.Jpath);

                        // An existing, non-wildcard path is replaced in place; a missing path or a
                        // wildcard path goes to FramePayloadForPut in the else branch.
                        if (tokens.Count() > 0 && !setting.Jpath.Contains(("[*]")))
                        {
                            // When any setting in the group uses the Cdm.SetEmptyObject ticket,
                            // the value must be JSON object text such as "{}", which is parsed and
                            // put in as an object.
                            if (jsonRestSettings.Any(item => item.SetTicketId == "Cdm.SetEmptyObject"))
                            {
                                JToken sample = JObject.Parse(setting.Value.ToString());
                                existingDoc.SelectToken(setting.Jpath).Replace(sample);
                            }
                            else
                            {
                                // The string value converts implicitly to a string JValue, so the
                                // node becomes a JSON string whatever type it had before.
                                existingDoc.SelectToken(setting.Jpath).Replace(setting.Value);
                            }
                            string newKey = string.Empty;
                            foreach (KeyValuePair<string, string> pair in additionalValues)
                            {
                                newKey = pair.Key;
                                // Hint keys are used as JSONPath here; an existing node gets the
                                // hint's string value, and a missing one is inserted with the key
                                // read as a dotted path.
                                if (existingDoc.SelectTokens(newKey).Count() > 0)
                                {

                                    existingDoc.SelectToken(newKey).Replace(pair.Value);
                                }
                                else
                                {
                                    // FramePayloadForPut returns a dictionary, so the document is
                                    // rebuilt as a new token and existingDoc points to the copy.
                                    existingDoc = JToken.FromObject(FramePayloadForPut(existingDoc, pair.Value, newKey, 0));
                                }

                            }

                            foreach (KeyValuePair<string, string> pair in removeHintValues)
                            {
                                newKey = pair.Key;
                                if (existingDoc.SelectTokens(newKey).Count() > 0)
                                {
                                    // For a property value, Parent is its JProperty, so the whole
                                    // key is removed, not just its value.
                                    existingDoc.SelectToken(newKey).Parent.Remove();
                                }
                            }

                            jsonTicketDoc = JsonConvert.SerializeObject(existingDoc);
                        }
                        else
                        {
                            // FramePayloadForPut gives a dictionary; serializing and parsing it
                            // back turns it into a token so the hints below can use SelectTokens.
                            var valueAddedDoc = FramePayloadForPut(existingDoc, setting.Value, setting.Jpath, 0);                                
                            string newKey = string.Empty;
                            jsonTicketDoc = JsonConvert.SerializeObject(valueAddedDoc);
                            existingDoc = JToken.Parse(jsonTicketDoc?.ToString());

                            foreach (KeyValuePair<string, string> pair in additionalValues)
                            {
                                newKey = pair.Key;
                                if (existingDoc.SelectTokens(newKey).Count() > 0)
                                {

                                    existingDoc.SelectToken(newKey).Replace(pair.Value);
                                }
                                else
                                {
                                    existingDoc = JToken.FromObject(FramePayloadForPut(existingDoc, pair.Value, newKey, 0));
                                }

                            }

                            foreach (KeyValuePair<string, string> pair in removeHintValues)
                            {
                                newKey = pair.Key;
                                if (existingDoc.SelectTokens(newKey).Count() > 0)
                                {
                                    existingDoc.SelectToken(newKey).Parent.Remove();
                                }
                            }

                            jsonTicketDoc = JsonConvert.SerializeObject(existingDoc);
                        }
                    }
                    else
                    {
                        // All settings in the group write into the same setTicketDict. Example:
                        // Jpath "a.b" with value "1" and hint "a.c"="2" give
                        // {"a":{"b":"1","c":"2"}}; a path written twice keeps the later value.
                        AddItemsToDictionary(setting.Jpath.Split('.'), 0, setting.Value, setTicketDict);
                        foreach (KeyValuePair<string, string> pair in additionalValues)
                        {
                            var additionaNodes = pair.Key.ToString().Split('.');
                            AddItemsToDictionary(additionaNodes, 0, pair.Value, setTicketDict);
                        }

                        jsonTicketDoc = JsonConvert.SerializeObject(setTicketDict);
                    }
                }
            }
            catch (JsonSerializationException ex)
            {
                Log.Error(String.Format("Error in Json Serialization  exception= {0}, ", ex));
            }

            return jsonTicketDoc;
        }

        /// <summary>
        /// Walks keys from keyIndex and stores value at the last one, reusing existing levels and
        /// creating missing ones. Example: keys [a,b,c] set dict[a][b][c] = value. An existing
        /// intermediate entry that is not an IDictionary&lt;string,object&gt; causes
        /// InvalidCastException.
        /// </summary>
        public void AddItemsToDictionary(string[] keys, int keyIndex, object value, IDictionary<string, object> setTicketDict)
        {
            string key = keys[keyIndex];

            if (keys.Length > keyIndex + 1)
            {
                object object1;
                IDictionary<string, object> nextLevelDictionary;
                if (setTicketDict.TryGetValue(key, out object1))
                {
                    nextLevelDictionary = (IDictionary<string, object>)object1;
                }
                else
                {
                    nextLevelDictionary = new Dictionary<string, object>();
                    setTicketDict[key] = nextLevelDictionary;
                }

                AddItemsToDictionary(keys, keyIndex + 1, value, nextLevelDictionary);
            }
            else
            {
                setTicketDict[key] = value;
            }
        }

        /// <summary>
        /// Logs the request and then sends it; the verb comes from the request, which the caller
        /// built from the setting's SetOperation.
        /// </summary>
        private static EapHttpResponseMessage<string> UploadString(IEapWebClient client, EapHttpRequestMessage httpRequest, JsonRestSetting setting)
        {
            Manager.Log.DebugFormat("JsonRest.Set request ({0}) ({1}, {2}", httpRequest.Method, setting.UriPath, setting.ObfuscateTicketValue(httpRequest.Content.ReadAsStringAsync().ToString()));
            return client.UploadString(httpRequest);
        }

        /// <summary>
        /// Sends one document with the setting's set verb and returns the response, or null when a
        /// web exception is passed to WebExceptionHandler and that call returns.
        /// </summary>
        private JsonRestResponse Set(DeviceAddress device, JsonRestSetting setting, string document)
    {
            Validate(device, new JsonRestSettingException("Device address not specified"));
            Validate(document, new JsonRestSettingException("No set document generated"));

            var method = "JsonRest.Set(" + device.HostAddress + "," + setting.Id + ")";
            Log.Debug(method);

            var url = GetJsonRestUrl(device, setting);
            var time = DateTime.UtcNow;

            JsonRestResponse response = null;

            IEapWebClient client;
            // A proxy is used only for a cloud-connected host whose address carries a fifth field
            // of the form address:port.
            var isCloudProxy = GetCloudProxy(device, out string proxyAddress, out int proxyPort);
            if (!string.IsNullOrWhiteSpace(device.HostAddress) && DeviceAddress.IsCloudConnected(device.HostAddress) && isCloudProxy)
            {
                var proxy = new WebProxy(proxyAddress, proxyPort)
                {
                    UseDefaultCredentials = false,
                    BypassProxyOnLocal = false
                };
                client = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance, proxy);
            }
            else
            {
                // Unlike Get, the direct path passes no handler factory and no proxy.
                client = httpClientFactory.Create(device.HostAddress, null, null);
            }

            try
            {
                // The timestamp is taken again so the time handed to the exception handler covers
                // only the request.
                time = DateTime.UtcNow;
                string content = string.Empty;
                if (document != null)
                {
                    content = document;
                }

                var httpRequest = CreateBaseHttpRequestFromJsonSettingForSet(url, setting);
                // StringContent defaults to text/plain with UTF-8; the content type changes only
                // when the setting provides a header.
                httpRequest.Content = new StringContent(content);
                if (setting.ContentTypeHeader != null)
                {
                    httpRequest.Content.Headers.ContentType = setting.ContentTypeHeader.MediaTypeHeaderValue;
                }

                response = new JsonRestResponse(UploadString(client, httpRequest, setting));
                Log.Debug("Returning response from " + url + " to caller");
            }
            catch (EapWebProtocolException e)
            {
                WebExceptionHandler.Handle(device, this, method, e);
            }
            catch (EapWebException e)
            {
                WebExceptionHandler.Handle(device, this, method, time, e);
            }

            return response;
        }

        /// <summary>
        /// Converts to the base Setting type because the base HandleException takes a list of
        /// Setting by reference.
        /// </summary>
        private void HandleException(List<JsonRestSetting> jsonRestSettings, Exception e)
        {
            var list = jsonRestSettings.ConvertAll(x => (Setting)x);
            HandleException(ref list, e);
        }

        /// <summary>
        /// Passes the settings to the base VerifySettings and reports any that it returns as failed
        /// through a JsonRestSettingVerifyException; the success line is logged only when that step
        /// returns.
        /// </summary>
        private void VerifySettings(DeviceAddress device, List<JsonRestSetting> jsonRestSettings)
        {
            var list = jsonRestSettings.ConvertAll(x => (Setting)x);
            var failedSettings = VerifySettings(device, list);

            if (failedSettings.Count() > 0)
            {
                ThrowExceptionMessageWithLogging(new JsonRestSettingVerifyException(
                    $"Verify Error: Failed to set {failedSettings.Count} requested items",
                    failedSettings));
            }

            Log.DebugFormat("JsonRest.VerifySettings: Successfully committed {0} JSON REST settings to {1}.", jsonRestSettings.Count, device.HostAddress);
        }

        /// <summary>
        /// Write back all client and cache and clear the cache if successful.
        /// This is a write back operation, which updates document for configurations
        /// based on their source URIs.
        /// </summary>
        /// <param name="device">device with cache to write back</param>
        public JsonRestResponse WriteBackCache(DeviceAddress device)
        {
            // Sends every setting queued for the host, one request per document group, and then
            // verifies them all. An error in one group goes to HandleException and the remaining
            // groups still run; the response returned is that of the last group whose Set
            // completed, or null.
            var host = device.HostAddress;
            Validate(host, new JsonRestSettingException("Invalid host passed to write back method"));
            var cache = clientCache.Find(host);
            JsonRestResponse response = null;

            // With nothing queued for the host, nothing is sent or verified and both caches stay
            // as they are.
            if (cache == null) return null;

            Log.DebugFormat("JsonRest.WriteBackCache: Clearing client and device caches for {0}", host);
            clientCache.Clear(host);
            deviceCache.Clear(host);

            List<JsonRestSetting> settings = null;

            // Perform a write back operation for each configuration in device
            foreach (var configItem in cache.Values.GroupBy(setting => GetSettingDocumentId(setting)))
            {
                try
                {
                    // Each group holds the settings whose GetSettingDocumentId is equal; the first
                    // of them supplies URL, verb and credentials for the request.
                    settings = configItem.ToList<JsonRestSetting>();

                    if (settings == null)
                    {
                        Log.Error("JsonRest.WriteBackCache: JSON REST settings not found for entry " + configItem.Key);
                        continue;
                    }

                    Log.DebugFormat("JsonRest.WriteBackCache: Update document for settings for {0}", configItem.Key);

                    // Generate the payload to post back to the device (URI + Filter + Ticket)

                    // Business logic EAP-AUTH to device (worst case) has multiple settings stored
                    // in the single writeBackCache -- there is only one EAP-AUTH block in the device.
                    //
                    // EAP-AUTH - settings 1-5 are all Private, setting 6 is Open
                    //   1. ClientAuth_connectionData_ssid
                    //   2. ClientAuth_connectionData_macAddressACL
                    //   3  ClientAuth_connectionData_eap_username
                    //   4  ClientAuth_connectionData_eap_password
                    //   5. ClientAutht_connectionData_associationMode
                    //   6. ClientAuth_enabled
                    //
                    // Potentials for setting conflict I dont expect to happen:
                    //
                    // 1. If the same setting gets updated twice, the last setting wins
                    // 2. If two settings have different scopes, or one has Public and one has Private.


                    JsonRestSetting firstSetting = settings.FirstOrDefault();
                    JToken existingCache = deviceCache.Find(host, GetDeviceCacheKey(firstSetting));
                    string setTicket = null;

                    // For the Cdm.McoTicket and LicensePackage.Licenses tickets the first
                    // setting's Value is the whole body. The text/xml branch sends it as
                    // setTicket; otherwise it is wrapped as a string token whose ToString yields
                    // the same text and goes through the credential handling below.
                    if (settings.Any(setting => setting.SetTicketId == "Cdm.McoTicket") || settings.Any(setting => setting.SetTicketId == "LicensePackage.Licenses"))
                    {
                        if (settings.Any(setting => setting.ContentTypeHeader != null && setting.ContentTypeHeader.MediaType == "text/xml"))
                        {
                            setTicket = settings.FirstOrDefault().Value;
                        }
                        else
                        {
                            existingCache = (JToken)settings.FirstOrDefault().Value;
                        }
                    }
                    else if (existingCache == null && firstSetting.SetOperation != JsonRestOperationType.HttpDelete)
                    {                        
                        // The Cdm.Dune ticket sends the first value as the body unchanged and
                        // skips the credential swap.
                        if(settings.Any(setting => setting.SetTicketId == "Cdm.Dune"))
                        {
                            setTicket = settings.FirstOrDefault().Value;
                        }                      
                        else
                        {
                            // The generated JSON text becomes a string token, whose ToString gives
                            // the same text back for Set.
                            existingCache = (JToken)GenerateSetJsonTicket(device, settings.ToList());
                        }                       
                    }
                    else if (firstSetting.SetOperation == JsonRestOperationType.HttpDelete)
                    {
                        // A delete is sent with an empty body.
                        existingCache = "";
                    }

                    // WARNING: In the above code, we use GetDeviceCacheKey() so the combination
                    //          of URI+Ticket match. This avoids the scenario where you've done some
                    //          SET operations to /data/defaults with some tickets and then another
                    //          GET with LoginPackage.ConfirmLoginCredentials, which would overwrite
                    //          the get cache with the login data. The only problem with this scenario,
                    //          is that on a "Set and then Get" scenario, the getting settings may
                    //          not land in the cache...
                    Log.DebugFormat("JsonRest.WriteBackCache: Post document to {0}", configItem.Key);

                    // A raw setTicket body is sent with the setting's own credentials.
                    if (setTicket != null)
                    {
                        response = Set(device, firstSetting, setTicket);
                    }
                    else
                    {
                        // Saved before any swap so the finally block can put them back.
                        var adminPassword = firstSetting.DeviceCredentials.AdminPassword;
                        var adminUsername = firstSetting.DeviceCredentials.AdminUserName;

                        // Special case for EWS: When user password is reset, administrator password remains unchanged.
                        // We need to send the request with webservices credentials in this case.
                        bool webServicesResetEnabled =
                            (!settings.FirstOrDefault().Id.Contains("AdminPassword")) &&
                            !string.IsNullOrEmpty(firstSetting.DeviceCredentials.WebServicesPassword) &&
                            !string.IsNullOrEmpty(firstSetting.DeviceCredentials.WebServicesUserName);

                        // When a web services login is configured and the first setting is not an
                        // admin password change, the request is sent with web services
                        // credentials. The admin credentials are put back right after Set, also
                        // if Set throws.
                        if (webServicesResetEnabled)
                        {
                            // This changes the first setting's credentials object in place; any
                            // other setting that refers to the same object sees the web services
                            // login until the finally block restores it.
                            firstSetting.DeviceCredentials.AdminUserName = firstSetting.DeviceCredentials.WebServicesUserName;
                            firstSetting.DeviceCredentials.AdminPassword = firstSetting.DeviceCredentials.WebServicesPassword;
                        }

                        // Generate JSON ticket and send to device. Note that this works on packages
                        // known to Web Services, so the Ticket can't be bogus, otherwise the whole thing
                        // will break.
                        //
                        // NOTE: Writing back to /psui/security-pin does not currently return JSON but
                        //       instead returns a JSON null -- it's an artifact of the internal
                        //       web server (so this comment applies to both the 'IF' and the 'ELSE').
                        try
                        {
                            // For a string token ToString gives the text itself, while a cached
                            // document token gives indented JSON.
                            response = Set(device, firstSetting, existingCache.ToString());
                        }
                        finally
                        {
                            // Restore the admin credentials following a WebServices login
                            if (webServicesResetEnabled)
                            {
                                firstSetting.DeviceCredentials.AdminUserName = adminUsername;
                                firstSetting.DeviceCredentials.AdminPassword = adminPassword;
                            }
                        }
                    }

                    Log.DebugFormat("JsonRest.WriteBackCache: Waiting {0} seconds after commit...", deviceDelay);
                    // The wait follows each successful group; a group that throws goes straight to
                    // the catch without waiting.
                    System.Threading.Thread.Sleep(Manager.GetMilliseconds(deviceDelay));
                }
                catch (Exception e)
                {
                    // settings holds the list of the group that failed, so only that group is
                    // reported.
                    HandleException(settings, e);
                }

                // Cleared after every group, failed or not, so reads for the next group do not
                // reuse a document taken before this write.
                deviceCache.Clear(host);
            }

            Log.Debug("JsonRest.WriteBackCache: Verifying settings");
            // Every setting taken from the queue is verified, including those of groups that
            // failed to send.
            VerifySettings(device, cache.Values.ToList());

            return response;
        }

        internal static string GetJsonRestUrl(DeviceAddress device, JsonRestSetting setting)
        {
            string uriPath = setting.UriPath;

            string hostAddress = device.HostAddress;
            if (!string.IsNullOrWhiteSpace(hostAddress) && DeviceAddress.IsCloudConnected(hostAddress))
            {
                var cloudParams = hostAddress?.Split('|');

                if (cloudParams != null && cloudParams.Length >= 4)
                {
                    uriPath = cloudParams[1] + "/devices/" + cloudParams[2].ToLower() + "/" + cloudParams[3] + uriPath;
                }
                return uriPath;
            }

            // Indexing the first character needs a non-empty UriPath.
            if (uriPath[0] == '/')
            {
                uriPath = uriPath.TrimStart('/');
            }

            if (DeviceAddress.IsSmartDevice(device.HostAddress))
            {
                // The pattern is greedy, so everything from the first "usb" or "wpp" up to the
                // last ":7627" is removed. Example: "wpp-x:7627/cdm/y" becomes "/cdm/y".
                if (Regex.IsMatch(uriPath, @"(usb|wpp).*:7627"))
                {
                    uriPath = Regex.Replace(uriPath, @"(usb|wpp).*:7627", string.Empty);
                }

                if (uriPath[0] != '/')
                {
                    uriPath = "/" + uriPath;
                }

                // WebUtility.UrlEncode also encodes '/', so "/cdm/x" is sent as
                // resourcePath=%2Fcdm%2Fx and the path travels as a single query value.
                string encodedString = WebUtility.UrlEncode(uriPath);
                return $"http://{hostAddress}/http?resourceHost=localhost:{setting.Port}&resourcePath={encodedString}";
            }
            else
            {
                if (device.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    // IPv6 literals must be bracketed so the following ":port" is not read as part
                    // of the address.
                    hostAddress = "[" + hostAddress + "]";
                }

                // WARNING: Do NOT URI encode this -- we need the '/' to be preserved
                return $"{setting.Scheme}://{hostAddress}:{setting.Port}/{uriPath}";
            }
        }

        /// <summary>
        /// Returns true only for a cloud-connected host with exactly five '|'-separated parts whose
        /// last part splits on ':' into exactly two pieces. Example: last part "p:8080" gives
        /// address "p" and port 8080. A port that is not a number makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        internal static bool GetCloudProxy(DeviceAddress device, out string proxyAddress, out int proxyPort)
        {
            bool isCloudProxy = false;
            proxyAddress = string.Empty;
            proxyPort = 0;

            string hostAddress = device.HostAddress;
            if (!string.IsNullOrWhiteSpace(hostAddress) && DeviceAddress.IsCloudConnected(hostAddress))
            {
                var cloudParams = hostAddress?.Split('|');

                if (cloudParams != null && cloudParams.Length == 5)
                {
                    var proxyData = cloudParams[4];
                    Log.Debug("JsonRest.GetCloudProxy proxy: " + proxyData);

                    var proxy = proxyData.Split(':');
                    if (proxy != null && proxy.Length == 2)
                    {
                        proxyAddress = proxy[0];
                        proxyPort = Convert.ToInt32(proxy[1]);
                        isCloudProxy = true;
                    }
                }
            }
            return isCloudProxy;
        }

        /// <summary>
        /// Fetches one document for the setting and parses it as JSON; it does not store the result
        /// in deviceCache. It returns null when the URL is not a usable absolute URI, the response
        /// has no content, the JSON cannot be parsed (logged) or a web exception is handed to
        /// WebExceptionHandler and that call returns.
        /// </summary>
        internal JToken Get(DeviceAddress device, JsonRestSetting setting)
        {
            var method = "JsonRest.Get(" + device.HostAddress + ", " + setting.UriPath + ", " + setting.GetDelay + ")";
            Log.Debug(method);

            JToken token = null;
            var time = DateTime.UtcNow;
            EapHttpResponseMessage<string> response = null;

            IEapWebClient client;
            var isCloudProxy = GetCloudProxy(device, out string proxyAddress, out int proxyPort);
            if (!string.IsNullOrWhiteSpace(device.HostAddress) && DeviceAddress.IsCloudConnected(device.HostAddress) && isCloudProxy)
            {
                var proxy = new WebProxy(proxyAddress, proxyPort)
                {
                    UseDefaultCredentials = false,
                    BypassProxyOnLocal = false
                };
                client = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance, proxy);
            }
            else
            {
                // A WebProxy created without an address makes the client connect directly.
                client = httpClientFactory.Create(device.HostAddress, InternalHttpClientFactory.Instance, new WebProxy());
            }

            try
            {
                string url = GetJsonRestUrl(device, setting);

                // This test is required to avoid hard to diagnose complaints about invalid URI's being
                // generated, so keep this code (even if we leave our generation code the way it is now).
                bool createdUri = System.Uri.TryCreate(url, UriKind.Absolute, out Uri uri);
                // Besides http and https, any absolute URI is accepted for smart and WPP devices.
                bool validUri = createdUri &&
                    (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp ||
                        DeviceAddress.IsSmartDevice(device.HostAddress) ||
                        DeviceAddress.IsWppDevice(device.HostAddress));

                // With an invalid URI no request is made, but the finally block still calls
                // SleepHalftime.
                if (validUri)
                {
                    // SleepHalftime is called with the same delay before the request and again in
                    // the finally block.
                    SleepHalftime(setting.GetDelay);
                    time = DateTime.UtcNow;

                    if (setting.GetOperation == JsonRestOperationType.HttpGet)
                    {
                        Log.DebugFormat("JsonRest.Get request (GET) ({0})", setting.UriPath);
                        EapHttpRequestMessage httpRequest = CreateBaseHttpRequestFromJsonSettingForGet(url, setting);
                        response = DownloadString(client, httpRequest);
                    }
                    else if (setting.GetOperation == JsonRestOperationType.HttpPost)
                    {
                        // A POST read sends a package document built from the setting's get
                        // ticket.
                        string ticketDoc = GenerateGetJsonTicket(device, setting);
                        Log.DebugFormat("JsonRest.Get request (POST) ({0}, {1}, {2})", setting.UriPath, setting.GetTicketId);

                        // The verb for this request comes from GetHttpMethodForSet with the
                        // setting's SetOperation, not from GetOperation.
                        EapHttpRequestMessage httpRequest = CreateBaseHttpRequestFromJsonSettingForSet(url, setting);
                        httpRequest.Content = new StringContent(ticketDoc.ToString());
                        if (setting.ContentTypeHeader != null)
                        {
                            httpRequest.Content.Headers.ContentType = setting.ContentTypeHeader.MediaTypeHeaderValue;
                        }
                        
                        // This calls the client directly rather than the logging UploadString
                        // wrapper.
                        response = client.UploadString(httpRequest);
                    }
                    else
                    {
                        ThrowExceptionMessageWithLogging(new JsonRestSettingException("Operation type " + setting.GetOperation.ToString() + " is not supported in Get()."));
                    }

                    string document = (response != null && response.Content != null) ? response.Content : null;
                    if (document != null && document.StartsWith("<string xmlns"))
                    {
                        // A response wrapped in an XML string element is unwrapped to its inner
                        // text before JSON parsing; with XmlResolver set to null no external
                        // resources are resolved while loading.
                        var xmlDoc = new XmlDocument { XmlResolver = null };
                        xmlDoc.LoadXml(document);
                        document = xmlDoc.FirstChild.InnerText;
                    }
                    // An empty body makes JToken.Parse throw JsonReaderException, which is logged
                    // below and yields null.
                    token = document != null ? JToken.Parse(document) : null;
                }
            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Log.Error("An error occured in JsonRestManager.Get(). exception type =" + e.GetType().Name + ", message =" + e.Message);
            }
            catch (EapWebProtocolException e)
            {
                WebExceptionHandler.Handle(device, this, method, e);
            }
            catch (EapWebException e)
            {
                WebExceptionHandler.Handle(device, this, method, time, e);
            }
            finally
            {
                SleepHalftime(setting.GetDelay);
            }

            return token;
        }

        private static EapHttpRequestMessage CreateBaseHttpRequestFromJsonSettingForGet(string url, JsonRestSetting setting)
        {
            return CreateBaseHttpRequestFromJsonSetting(GetHttpMethodForGet(setting.GetOperation), url, setting);
        }

        /// <summary>
        /// Only Head and Options change the verb; every other value, Post included, maps to GET.
        /// </summary>
        private static HttpMethod GetHttpMethodForGet(JsonRestOperationType operationType)
        {
            switch (operationType)
            {
                case JsonRestOperationType.HttpHead:
                    return HttpMethod.Head;

                case JsonRestOperationType.HttpOptions:
                    return HttpMethod.Options;

                default:
                    return HttpMethod.Get;
            }
        }

        /// <summary>
        /// Unlisted operation types fall back to PATCH, the same verb as HttpPatch.
        /// </summary>
        private static HttpMethod GetHttpMethodForSet(JsonRestOperationType operationType)
        {
            switch (operationType)
            {
                case JsonRestOperationType.HttpDelete:
                    return HttpMethod.Delete;

                case JsonRestOperationType.HttpPatch:
                    return new HttpMethod("PATCH");

                case JsonRestOperationType.HttpPost:
                    return HttpMethod.Post;

                case JsonRestOperationType.HttpPut:
                    return HttpMethod.Put;

                default:
                    return new HttpMethod("PATCH");
            }
        }

        private static EapHttpRequestMessage CreateBaseHttpRequestFromJsonSetting(HttpMethod httpMethod, string url, JsonRestSetting setting)
        {
            // The setting's DeviceCredentials travel with the request created here, so the
            // credential swap in WriteBackCache affects this call.
            EapHttpRequestMessage httpRequest = EapHttpRequestMessage.Create(httpMethod, url, setting.DeviceCredentials);

            if (setting.KeepAlive)
            {
               httpRequest.Headers.Add("Connection", "keep-alive");
            }

            return httpRequest;
        }

        private static EapHttpResponseMessage<string> DownloadString(IEapWebClient client, EapHttpRequestMessage httpRequest)
        {
            return client.DownloadString(httpRequest);
        }

        /// <summary>
        /// Returns null when the setting has no get ticket; otherwise it builds the package
        /// document named by the ticket, a specific document when the ticket names one and the
        /// package default otherwise.
        /// </summary>
        public string GenerateGetJsonTicket(DeviceAddress device, JsonRestSetting setting)
        {
            if (string.IsNullOrEmpty(setting.GetTicketId))
            {
                return null;
            }
            var ticketId = new TicketId(setting.GetTicketId);
            var documentCreator = new PackageDocumentCreator(ticketId.Package);
            if (ticketId.HasDocument)
            {
                documentCreator.CreateDocument(ticketId.Document);
            }
            else
            {
                documentCreator.CreateDocument();
            }
            return documentCreator.CreatedDocumentString;
        }

        private static EapHttpRequestMessage CreateBaseHttpRequestFromJsonSettingForSet(string url, JsonRestSetting setting)
        {
            return CreateBaseHttpRequestFromJsonSetting(GetHttpMethodForSet(setting.SetOperation), url, setting);
        }

        /// <summary>
        /// Looks in three places in order: a queued setting returns its pending Value verbatim,
        /// then a cached document, then a device fetch. The node text comes from GetJsonNodeValue,
        /// and null is returned when no document could be fetched.
        /// </summary>
        public string GetSettingValue(DeviceAddress device, JsonRestSetting setting)
        {
            ValidateJsonRestGetParameters(device, setting);

            // Is this setting in the client cache or is it waiting for a write back?
            JsonRestSetting cachedSetting = clientCache.Find(device.HostAddress, setting.Id);
            if (cachedSetting != null)
            {
                Log.DebugFormat("JsonRest.GetSettingValue({0},{1}) = {2} (client cache)", device.HostAddress, setting.Id, setting.ObfuscateLogValue(cachedSetting.Value));
                return cachedSetting.Value;
            }

            string type = "(device cache)";
            var token = deviceCache.Find(device.HostAddress, GetDeviceCacheKey(setting));

            if (token == null)
            {
                token = Get(device, setting);
                type = "(device)";
            }

            if (token == null)
            {
                Log.Error("JsonRest.GetSettingValue: Failed to retrieve document from " + device.HostAddress);
                return null;
            }

            string value = GetJsonNodeValue(token.ToString(), setting.Jpath);

            // The token is stored after the node lookup, so a JsonException from GetJsonNodeValue
            // leaves a freshly fetched document out of the cache; a hit from the cache is stored
            // again under the same key.
            deviceCache.Add(device.HostAddress, GetDeviceCacheKey(setting), token);

            Log.DebugFormat("JsonRest.GetSettingValue({0},{1}) = ({2}) {3}", device.HostAddress, setting.Id, setting.ObfuscateLogValue(value), type);

            return value;
        }
    }
}
