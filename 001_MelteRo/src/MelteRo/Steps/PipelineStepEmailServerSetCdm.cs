/*
 * Builds the request body that changes or clears the default SMTP server for one usage, alerts or
 * digital send, from a value of the form index:value. Execute compares a snapshot of the servers
 * taken before the run (parameter ServersOnDeviceAtStarting) with the current list in the
 * pipeline's last result. For deletions, ExtractIndexForDeletion maps a snapshot position to a
 * position among the current default servers. Execute then fetches the server list again from url
 * and edits it through ReturnUpdatedPayload. When the device has no default server for the usage,
 * a new one is built from SmtpServer, Credential and ServerUsage instead. The chosen payload
 * becomes stepResult, and the pipeline parameter setOperation is set to HttpPut.
 */
using MelteRo.Pipes;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /**
      * <summary>Resets devices default email server settings</summary>
    */
    internal class PipelineStepEmailServerSetCdm : PipelineStep
    {
        private const string UrlJsonPath = "links[?(@.rel == 'self')].href";
        /// <summary>
        /// These filters pick servers whose isDefault is set and whose serverUsage marks automated
        /// email (alerts) or email (digital send); the flags are compared as the string 'true', the
        /// form ServerUsage serializes.
        /// </summary>
        private const string alertsServers = "servers[?(@.isDefault == 'true' && @.serverUsage.automatedEmail=='true')]";
        private const string digitalSendServers = "servers[?(@.isDefault == 'true' && @.serverUsage.email=='true')]";
        private const string alertsServerIdPath = "servers[?(@.isDefault == 'true' && @.serverUsage.automatedEmail=='true')].smtpServerId";
        private const string digitalSendServerIdPath = "servers[?(@.isDefault == 'true' && @.serverUsage.email=='true')].smtpServerId";
        private const string alertsServerAddressPath = "servers[?(@.isDefault == 'true' && @.serverUsage.automatedEmail=='true')].serverAddress";
        private const string digitalSendServerAddressPath = "servers[?(@.isDefault == 'true' && @.serverUsage.email=='true')].serverAddress";
        /// <summary>
        /// Servers used for email, automated email or fax; Execute falls back to these snapshot
        /// servers when the current list has no default server for the usage.
        /// </summary>
        private const string serversJsonPath = "servers[?(@.isDefault == 'true' && @.serverUsage.email=='true' || @.serverUsage.automatedEmail=='true'|| @.serverUsage.fax=='true')]";
        /// <summary>
        /// Addresses of every server with any of the three usages, whether default or not.
        /// </summary>
        private const string serverAddressJsonPath = "servers[?(@.serverUsage.email=='true' || @.serverUsage.automatedEmail=='true'|| @.serverUsage.fax=='true')].serverAddress";
        /// <summary>
        /// Flag values are strings, not booleans, because SmtpServer and ServerUsage declare these
        /// fields as string.
        /// </summary>
        private const string True = "true";
        private const string False = "false";
        /// <summary>
        /// Port and file size for a newly built server, kept as strings to match SmtpServer.
        /// </summary>
        private const string DefaultPortValue = "25";
        private const string DefaultFileSizeValue = "0";

        private const string HttpDelete = "HttpDelete";
        private const string HttpPut = "HttpPut";

        /// <summary>
        /// Falls back to the step's NetworkManager unless a value has been assigned; assigning one
        /// replaces that source for this step only.
        /// </summary>
        internal INetworkManagerJsonRest JsonRest
        {
            private get { return jsonRest ?? NetworkManager; }
            set { jsonRest = value; }
        }

        /// <summary>
        /// Source of the GET that Execute uses to refetch the server list; it falls back to
        /// NetworkManager.Instance unless a value is set.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get { return xmlRest ?? NetworkManager.Instance; }
            set { xmlRest = value; }
        }

        private INetworkManagerJsonRest jsonRest;
        private INetworkManagerXmlRest xmlRest;

        /// <summary>Resets devices default email server settings</summary>
        /// <param name="stepResult"></param>
        protected override bool Execute(out object stepResult)
        {
            // Running positions used as dictionary keys, so the keys are "0", "1", ... in the
            // order in which JSONPath returned the tokens.
            int serverAdressDictCounter = 0;
            int serversOnDeviceCounter = 0;
            int serverIdsDictCounter = 0;

            object value = null;
            string lastResult = Pipeline.LastResult?.ToString();
            string configItemId = Pipeline.ConfigItemRequest.ConfigItemId;

            // Snapshot of the servers before this pipeline ran; emailValue carries the server
            // address used when a new server has to be built.
            Pipeline.Parameters.TryGetValue("ServersOnDeviceAtStarting", out object initalServersOnDevice);
            Pipeline.Parameters.TryGetValue("url", out object url);
            Pipeline.Parameters.TryGetValue("jsonPath", out object jsonPath);
            Pipeline.Parameters.TryGetValue("valueToSet", out object valueToSet);
            Pipeline.Parameters.TryGetValue("emailValue", out object concatString);
            try
            {
                string lastResultStr = initalServersOnDevice != null ? initalServersOnDevice.ToString() : null;
                // When the snapshot parameter is missing, responseJson is null and the
                // SelectTokens call below throws; the NullReferenceException handler then ends the
                // step with false.
                JToken responseJson = lastResultStr == null ? null : JObject.Parse(lastResultStr);

                IEnumerable<JToken> serversJson = responseJson.SelectTokens(serversJsonPath);

                // Storing the tokens smtpServerId,serverAddress of SMTP servers present on the device at the starting.
                Dictionary<string, string> initalServerIdsDict = new Dictionary<string, string>();
                Dictionary<string, string> initalSmtpDefaultServerIdDict = new Dictionary<string, string>();
                Dictionary<string, string> initalSmtpDefaultServerAddressDict = new Dictionary<string, string>();
                Dictionary<string, string> initalServerAddressDict = new Dictionary<string, string>();

                // Storing the tokens smtpServerId,ServerAddress jtoken lists
                List<JToken> initalDefaultSmtpServerIdList = new List<JToken>();
                List<JToken> initalSmtpServerAddressList = new List<JToken>();
                List<JToken> initalSmtpDefaultServerIdList = new List<JToken>();
                List<JToken> initalSmtpDefaultServerAddressList = new List<JToken>();

                initalSmtpServerAddressList = responseJson.SelectTokens(serverAddressJsonPath).ToList();

                // A null valueToSet fails as invalid input, but only after the snapshot has been
                // parsed, so a missing snapshot fails first.
                if (valueToSet == null)
                {
                    stepResult = "ERROR_NULL_INPUT";
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    string resultReasonDescription = string.Format("Value to set is null. Input Validation failed.");
                    Log.Error(resultReasonDescription);
                    AddResultDetails(resultReasonDescription);

                    return false;
                }

                // Unlike the null-value case, this failure leaves ConfigItemResponse untouched and
                // only logs and records details.
                if (Operand == null)
                {
                    stepResult = "ERROR_NULL_OPERAND";
                    string resultReasonDescription = string.Format("PipelineStepEmailServerSetCdm operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                    Log.Error(resultReasonDescription);
                    AddResultDetails(resultReasonDescription);
                    return false;
                }

                // For loop to store emailServer addresses in the dictionary.
                initalSmtpServerAddressList.ForEach(
                    server =>
                    {
                        initalServerAddressDict.Add(serverAdressDictCounter.ToString(),
                            server?.ToString());
                        serverAdressDictCounter++;
                    }
                );

                // Current device state; default-server ids are read from both the snapshot and
                // this state, so that positions in the two can be matched by id.
                JToken meaningfulVauel = Newtonsoft.Json.Linq.JObject.Parse(lastResult);

                // Operand chooses the usage: digitalSend reads the email flag and alerts reads
                // automatedEmail; any other operand leaves these three lists empty.
                if (Operand.Equals("digitalSend"))
                {
                    initalDefaultSmtpServerIdList = responseJson.SelectTokens(digitalSendServerIdPath).ToList();
                    initalSmtpDefaultServerIdList = meaningfulVauel.SelectTokens(digitalSendServerIdPath).ToList();
                    initalSmtpDefaultServerAddressList = meaningfulVauel.SelectTokens(digitalSendServerAddressPath).ToList();
                }
                else if (Operand.Equals("alerts"))
                {
                    initalDefaultSmtpServerIdList = responseJson.SelectTokens(alertsServerIdPath).ToList();
                    initalSmtpDefaultServerIdList = meaningfulVauel.SelectTokens(alertsServerIdPath).ToList();
                    initalSmtpDefaultServerAddressList = meaningfulVauel.SelectTokens(alertsServerAddressPath).ToList();
                }

                // Any operand other than digitalSend selects alerts servers here.
                IEnumerable<JToken> meaningfulData = Operand.Equals("digitalSend") ? meaningfulVauel.SelectTokens(digitalSendServers) : meaningfulVauel.SelectTokens(alertsServers);

                // For loop to store emailServer id's in the dictionary.
                initalDefaultSmtpServerIdList.ForEach(
                    serverId =>
                    {
                        initalServerIdsDict.Add(serversOnDeviceCounter.ToString(),
                            serverId?.ToString());
                        serversOnDeviceCounter++;
                    }
                );

                // Ids and addresses come from separate queries over the same filter and are paired
                // by position, so the address list must have at least as many entries as the id
                // list.
                for (serverIdsDictCounter = 0; serverIdsDictCounter < initalSmtpDefaultServerIdList.Count; serverIdsDictCounter++)
                {
                    initalSmtpDefaultServerIdDict.Add(serverIdsDictCounter.ToString(), initalSmtpDefaultServerIdList[serverIdsDictCounter]?.ToString());
                    initalSmtpDefaultServerAddressDict.Add(serverIdsDictCounter.ToString(), initalSmtpDefaultServerAddressList[serverIdsDictCounter]?.ToString());
                }

                // Splitting on ':' gives [index, value]; input without a colon makes
                // parsedValue[1] throw IndexOutOfRangeException, which the general handler
                // rethrows. A value such as "1:a:b" keeps only "a".
                string[] parsedValue = valueToSet.ToString().Split(':');

                // Extracting the index to be Deleted
                if (parsedValue[1].ToString() == string.Empty)
                {
                    if (configItemId == "EmailServer-DigitalSend" || configItemId == "EmailServer-Alerts")
                    {
                        parsedValue[0] = ExtractIndexForDeletion(initalServerIdsDict, initalSmtpDefaultServerIdDict, valueToSet);
                    }
                }

                // Any index other than "0" forces the value part empty, so "2:abc" becomes "2:"
                // and ReturnUpdatedPayload later writes an empty string at jsonPath. An index of
                // "0" leaves valueToSet as it was given.
                if (parsedValue[0].ToString() != "0")
                {
                    // Delete Email Server by resetting to default values.
                    parsedValue[1] = string.Empty;
                    valueToSet = parsedValue[0].ToString() + ":" + parsedValue[1].ToString();
                }

                // With no current default server for the usage, the server-address items fall back
                // to the snapshot servers; their token paths, such as servers[1], are then
                // resolved in the list fetched below.
                if (Operand == "alerts" || Operand == "digitalSend")
                {
                    if (initalSmtpDefaultServerIdList.Count == 0)
                    {
                        if (configItemId == "EmailServer-DigitalSend" || configItemId == "EmailServer-Alerts")
                        {
                            meaningfulData = serversJson;
                        }
                    }
                }


                foreach (JToken param in meaningfulData)
                {

                    // Passes for every server unless there is no current default server and
                    // Operand is neither alerts nor digitalSend.
                    if (initalSmtpDefaultServerIdList.Count != 0 || ((Operand == "alerts" && initalSmtpDefaultServerIdList.Count == 0) || (Operand == "digitalSend" && initalSmtpDefaultServerIdList.Count == 0)))
                    {
                        // Each iteration fetches a fresh copy of the server list and edits the
                        // server that param selects; only the last iteration's payload is kept in value.
                        JToken val = Newtonsoft.Json.Linq.JObject.Parse(XmlRest.GetRawData(Pipeline, url.ToString()).Content?.ToString());

                        if (configItemId == "EmailServer-DigitalSend" || configItemId == "EmailServer-Alerts")
                        {
                            if ((Operand.Equals("digitalSend")))
                            {
                                // Marks the server for this usage so the device keeps it
                                // assigned when its address changes.
                                val.SelectToken(param.Path + ".serverUsage.email").Replace(True);
                            }
                            else
                                val.SelectToken(param.Path + ".serverUsage.automatedEmail").Replace(True);
                            value = ReturnUpdatedPayload(jsonPath, val, valueToSet);
                        }
                        else if (configItemId == "EmailPassword-DigitalSend" || configItemId == "EmailPassword-Alerts")
                        {
                            // The password, from-address and user-name items first set their field
                            // on the selected server, and ReturnUpdatedPayload then also writes
                            // the same value at jsonPath.
                            val.SelectToken(param.Path + ".credential")["password"] = parsedValue[1];
                            value = ReturnUpdatedPayload(jsonPath, val, valueToSet);
                        }
                        else if (configItemId == "EmailFromAddress-AlertsV2" || configItemId == "EmailFromAddress-DigitalSendV2")
                        {
                            val.SelectToken(param.Path)["emailAddress"] = parsedValue[1];
                            value = ReturnUpdatedPayload(jsonPath, val, valueToSet);
                        }
                        else if (configItemId == "EmailUsername-Alerts" || configItemId == "EmailUsername-DigitalSend")
                        {
                            val.SelectToken(param.Path + ".credential")["userName"] = parsedValue[1];
                            value = ReturnUpdatedPayload(jsonPath, val, valueToSet);
                        }
                        else
                        {
                            // Any other item edits only at jsonPath and stops after the first
                            // server.
                            value = ReturnUpdatedPayload(jsonPath, val, valueToSet);
                            break;
                        }
                    }
                }

                // Empty when the loop built nothing, for example when no server matched.
                stepResult = value != null ? value.ToString() : string.Empty;

                // Reached with an empty result, a non-empty value and no current default server; a
                // single new default server is built, and the value is written at jsonPath inside
                // it.
                if ((stepResult.ToString() == string.Empty) && (parsedValue[1].ToString() != string.Empty) && (initalSmtpDefaultServerIdList.Count == 0))
                {
                    Pipeline.Parameters["setOperation"] = HttpPut;

                    // Creating a default SMTP server payload.
                    List<SmtpServer> smtpServers = new List<SmtpServer>() {
                    new SmtpServer
                    {
                        isDefault = true,
                        Name = "name",
                        serverAddress = concatString.ToString(),
                        emailAddress=string.Empty,
                        credential = new Credential{credentialType= (( configItemId == "EmailDeviceUserCredentialsEnabled-DigitalSend" || configItemId == "EmailDeviceUserCredentialsEnabled-Alerts") && parsedValue[1] != null ? parsedValue[1] : "alwaysUseCredential"),userName=string.Empty,password= string.Empty},
                        serverPort=DefaultPortValue,
                        fileSize=DefaultFileSizeValue,
                        serverRequireAuthentication=False,
                        serverUsage = Operand != null &&  Operand.Equals("alerts") ? new ServerUsage{email=False,fax=False,automatedEmail=True}:new ServerUsage{email=True,fax=False,automatedEmail=False},
                        useSsl=False,
                        validateServerCertificate=True
                    }
                };
                    // Wrapped as {"servers":[...]} so that jsonPath is resolved against a servers
                    // array, the same shape the filters above query.
                    value = JsonConvert.SerializeObject(new { servers = smtpServers });

                    JObject jsonString = JObject.Parse(value.ToString());
                    jsonString.SelectToken(jsonPath.ToString()).Replace(parsedValue[1]);
                    value = jsonString?.ToString();
                }
                else if ((parsedValue[1].ToString() == string.Empty) && (configItemId == "EmailServer-DigitalSend" || configItemId == "EmailServer-Alerts") && (parsedValue[0].ToString() == "0"))
                {
                    value = JObject.Parse("{}".ToString());
                    Pipeline.Parameters["setOperation"] = HttpPut;
                }
                else
                {
                    Pipeline.Parameters["setOperation"] = HttpPut;
                }

                // && binds tighter than ||, so this succeeds when emailValue is empty and a value
                // was given, or when value is null. This return keeps stepResult from its earlier
                // assignment, not a payload built in the branch above.
                if (string.IsNullOrEmpty(concatString?.ToString()) && parsedValue[1].ToString() != string.Empty || value == null)
                {
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Success;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.None;
                    return true;
                }

            }

            catch (JsonSerializationException jsonEx)
            {
                // Serialization errors are reported as invalid input and end the step with false;
                // this handler sits before the JsonException one because
                // JsonSerializationException derives from JsonException.
                Log.Debug($"Error in Json Serialization: exception {jsonEx}");
                stepResult = string.Empty;
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails(jsonEx.Message);

                return false;
            }

            catch (JsonException jsonEx)
            {
                // Parse errors, such as malformed snapshot, last-result or fetched JSON, land
                // here; the failure is recorded and then rethrown.
                stepResult = string.Empty;

                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                Log.Error($"Invalid JsonFormat Input: exception {jsonEx}");
                AddResultDetails(jsonEx.Message);
                AddResultDetails("Failed in PipelineStepEmailServerSetCdm.");
                throw;
            }

            catch (EapNetworkLib.EapNetworkException ex)
            {
                // Builds a log line from the exception type, its message and the inner message
                // when there is one.
                string errMessage = "exception type=" + ex.GetType().Name + ", message=" + (ex.Message);
                errMessage += ex.InnerException != null ? (" InnerException= " + ex.InnerException.Message) : "";
                Log.Info("The details of the error occured for PipelineStepEmailServerSetCdm : " + errMessage);

                // Only a protocol error carries an HTTP status: 400 is reported as invalid input
                // and any other status as unknown. These branches set Pipeline.Result rather than
                // ConfigItemResponse.
                EapNetworkLib.EapWebProtocolException e = (ex.InnerException) != null && (ex.InnerException) is EapNetworkLib.EapWebProtocolException wpe ? wpe : null;
                if (e != null)
                {
                    if (e.Status == HttpStatusCode.BadRequest)
                    {
                        AddResultDetails(@"InvalidData, Input is not in valid format");
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                    }
                    else
                    {
                        AddResultDetails(e.Message);
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.Unknown;
                    }
                    if (!string.IsNullOrEmpty(e.Content))
                        Log.Info(e.Content);
                }

                else
                {
                    // Other network errors use the EapWebException user message when that is the
                    // inner exception, and otherwise the outer message.
                    string errMessage1 = (ex.InnerException is EapNetworkLib.EapWebException) ? ex.InnerException != null ? ((EapNetworkLib.EapWebException)ex.InnerException).UserMessage : "An error occured" : ex.Message;
                    AddResultDetails(errMessage1);
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.Unknown;
                }

                stepResult = string.Empty;
                return false;
            }

            catch (NullReferenceException nrex)
            {
                // Ends the step with false without setting a result code, preferring the inner
                // message when one exists.
                stepResult = string.Empty;

                Log.Error("Object null reference exception occured in PipelineStepEmailServerSetCdm");
                AddResultDetails(nrex.InnerException != null ? nrex.InnerException.Message : nrex.Message);
                return false;
            }

            catch (Exception ex)
            {
                // Everything else, such as the IndexOutOfRangeException from a value without ':',
                // is logged, recorded and rethrown.
                Log.Error("Failed in PipelineStepEmailServerSetCdm." + "Exception:" + ex.Message);

                stepResult = string.Empty;
                AddResultDetails(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                throw;
            }

            // Normal exit: the payload from the loop or from the new-server branch, or {} for a
            // deletion at index "0".
            stepResult = value?.ToString();
            return true;
        }
        /// <summary>Extract's the index to Delete based on the valueTo set as an input from ARA.</summary>
        /// <param name="initalServerIdsDict">Dictionary which stores the smtpServerIds present on the device.</param>
        /// <param name="currentServerIdsDict">Dictionary which stores the default smtpServerIds on the device.</param>
        /// <param name="valueToSet">Stores the valueToSet for the current configItemId from ARA.</param>
        public string ExtractIndexForDeletion(Dictionary<string, string> initalServerIdsDict, Dictionary<string, string> currentServerIdsDict, object valueToSet)
        {
            // Example: valueToSet "2:", snapshot ids {"0":"a","1":"b","2":"c"} and current default
            // ids {"0":"c"} give serv "c" and the result "0". If no current default id equals the
            // id found (serv stays empty when the index is not a snapshot key), the original index
            // is returned.
            string serv = string.Empty;
            string[] serverAddress = valueToSet.ToString().Split(':');
            try
            {
                initalServerIdsDict.Select(kv => kv.Key).ToList().Where(Key => Key == serverAddress[0]).ToList().ForEach(k =>
                {
                    serv = initalServerIdsDict[k];
                });

                // The check on serverAddress[1] limits the mapping to deletions, that is, values
                // with nothing after ':'.
                currentServerIdsDict.Select(kv => kv.Value).ToList().Where(Value => (Value.ToString() == serv) && (serverAddress[1] == string.Empty)).ToList().ForEach(
                    serverId =>
                    {
                        // With duplicate ids, the first matching key wins.
                        string key = currentServerIdsDict.FirstOrDefault(x => x.Value == serverId).Key;
                        serverAddress[0] = key;
                    }
                );
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return serverAddress[0];
        }

        /// <summary>Returns the index to replace at in the SMTP servers for the current configItemId based on the valueToSet for the current ConfigItemId.</summary>
        /// <param name="currentServerAddressList">Holds the SMTP Servers present on the device.</param>
        /// <param name="currentServerAddressDict">Holds the SMTP Servers present on the device.</param>
        /// <param name="valueToSet">Stores the ValueToSet for the current ConfigItemId from ARA.</param>
        public string ReturnIndexBasedOnServerUsage(List<JToken> currentServerAddressList, Dictionary<string, string> currentServerAddressDict, object valueToSet)
        {
            // Looks for the emailValue address among the given servers and returns the key stored
            // for it in the dictionary. With no matching server, the index from valueToSet is
            // returned; with a match but no dictionary entry, FirstOrDefault yields a default pair
            // and the result is null.
            Pipeline.Parameters.TryGetValue("emailValue", out object emailServerAddress);
            string[] parsedValue = valueToSet.ToString().Split(':');

            foreach (var server in currentServerAddressList)
            {
                if (emailServerAddress?.ToString() == server?.ToString())
                {
                    string key = currentServerAddressDict.FirstOrDefault(x => x.Value == server?.ToString()).Key;
                    parsedValue[0] = key;
                    break;
                }
            }
            return parsedValue[0];
        }

        /// <summary>Returns the index to replace at in the SMTP servers values for the current configItemId based on the valueToSet for the current ConfigItemId.</summary>
        /// <param name="initalServersAddressList">Holds the SMTP Servers present on the device.</param>
        /// <param name="initalServerAddressDict">Holds the SMTP Servers present on the device.</param>
        /// <param name="valueToSet">Stores the ValueToSet for the current ConfigItemId from ARA.</param>
        public string ReturnIndexForAnyServerUsage(List<JToken> initalServersAddressList, Dictionary<string, string> initalServerAddressDict, object valueToSet, object initalServersOnDevice)
        {
            // Same lookup as ReturnIndexBasedOnServerUsage, applied to the snapshot address list
            // and dictionary.
            Pipeline.Parameters.TryGetValue("emailValue", out object emailServerAddress);
            string[] parsedValue = valueToSet.ToString().Split(':');
            foreach (var server in initalServersAddressList)
            {
                if (emailServerAddress?.ToString() == server?.ToString())
                {
                    string key = initalServerAddressDict.FirstOrDefault(x => x.Value == server?.ToString()).Key;
                    parsedValue[0] = key;
                    break;
                }
            }
            return parsedValue[0];
        }

        /// <summary>Replaces the values at JSON paths for the current ConfigItemIDs based on the valueToSet for the current ConfigItemId.</summary>
        /// <param name="jsonPath">Stores the JSON path for the current configItemId.</param>
        /// <param name="val">JSON holding the evice details in JSON format.</param>
        /// <param name="valueToSet">Stores the valueToSet for the current configItemId from ARA.</param>
        public object ReturnUpdatedPayload(object jsonPath, JToken val, object valueToSet)
        {
            // Writes the value part of valueToSet as a JSON string at jsonPath, changing val in
            // place and returning the same token; "1:abc" writes "abc". A path that matches
            // nothing raises EapItemNotSupportedException.
            var parsedValue = valueToSet.ToString().Split(':');
            if ((val.SelectToken(jsonPath?.ToString()) != null))
            {
                val.SelectToken(jsonPath?.ToString()).Replace(parsedValue[1]);
            }
            else
                throw new EapItemNotSupportedException();
            return val;
        }

    }
    /// <summary>
    /// Serialized form of one server entry in the new-server payload; JsonProperty fixes the names,
    /// and apart from isDefault, which serializes as a JSON boolean, the flags, port and size are
    /// strings.
    /// </summary>
    internal class SmtpServer
    {
        [JsonProperty(PropertyName = "isDefault")]
        public bool isDefault { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "serverAddress")]
        public string serverAddress { get; set; }

        [JsonProperty(PropertyName = "serverPort")]
        public string serverPort { get; set; }

        [JsonProperty(PropertyName = "emailAddress")]
        public string emailAddress { get; set; }

        [JsonProperty(PropertyName = "fileSize")]
        public string fileSize { get; set; }

        [JsonProperty(PropertyName = "serverRequireAuthentication")]
        public string serverRequireAuthentication { get; set; }

        [JsonProperty(PropertyName = "useSsl")]
        public string useSsl { get; set; }

        [JsonProperty(PropertyName = "validateServerCertificate")]
        public string validateServerCertificate { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops credential from the JSON when it is null.
        /// </summary>
        [JsonProperty(PropertyName = "credential", NullValueHandling = NullValueHandling.Ignore)]
        public Credential credential { get; set; }

        [JsonProperty(PropertyName = "serverUsage")]
        public ServerUsage serverUsage { get; set; }
    }
    /// <summary>
    /// Credential sub-object of SmtpServer; Execute fills userName and password with empty strings.
    /// </summary>
    internal class Credential
    {
        [JsonProperty(PropertyName = "credentialType")]
        public string credentialType { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string password { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string userName { get; set; }
    }
    /// <summary>
    /// Usage flags held as strings; Execute sets exactly one of email or automatedEmail to "true"
    /// and always sets fax to "false".
    /// </summary>
    internal class ServerUsage
    {
        [JsonProperty(PropertyName = "email")]
        public string email { get; set; }

        [JsonProperty(PropertyName = "fax")]
        public string fax { get; set; }

        [JsonProperty(PropertyName = "automatedEmail")]
        public string automatedEmail { get; set; }
    }
}
