/*
 * Builds the JSON body that switches service-invocation notification messaging on or off, together
 * with its localized message. For the "setOperation" operand it reads
 * serviceCalledMessagingEnabled and languageFromDevice and maps "true"/"false" to
 * "enabled"/"disabled". When messaging is enabled, it picks the entry for the device language out
 * of the JSON array left by the previous step, taking that entry's message as title along with its
 * description. These values are written back into Pipeline.Parameters and passed to
 * ServiceInvocationNotificationStructure. Any other operand takes title, description, language and
 * displayMessage straight from the parameters. The JSON becomes both the step result and
 * Pipeline.ConfigItemRequest.Value.
 */
using System;
using System.Linq;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    /// <summary>
    /// PipelineStepServiceInvocationNotificationEnterprise
    /// </summary>
    internal class PipelineStepServiceInvocationNotificationEnterprise : PipelineStep
    {
        //Variable for Json format
        private string jsonformat;
        //Variable for array form result
        private JArray result;
        
        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            //Variable initialization
            object title = "";
            object description = "";
            object language = "";
            object enableDisable = "";
            object displayMessage = "";
            try
            {
                // TryGetValue sets the out value to null when the key is absent, so the "" initial
                // values do not survive a missing parameter; the IsNullOrEmpty check below covers
                // both cases.
                Pipeline.Parameters.TryGetValue("serviceCalledMessagingEnabled", out displayMessage);
                Pipeline.Parameters.TryGetValue("languageFromDevice", out language);
                if (Operand == "setOperation")
                {
                    if (string.IsNullOrEmpty((String)displayMessage) || string.IsNullOrEmpty((String)language))
                    {
                        stepResult = Pipeline.LastResult;
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails("Parameters serviceCalledMessagingEnabled or languageFromDevice cannot be empty.Invalid input in PipelineStepServiceInvocationNotificationEnterprise");
                        return false;
                    }
                    // The match ignores case, so "TRUE" or "False" are accepted; any other text,
                    // such as "yes", fails with InvalidInput.
                    if (String.Equals(displayMessage.ToString(), "true", StringComparison.CurrentCultureIgnoreCase)) enableDisable = "enabled"; 
                    
                    else if (String.Equals(displayMessage.ToString(), "false", StringComparison.CurrentCultureIgnoreCase)) enableDisable = "disabled";
                    else
                    {
                        stepResult = Pipeline.LastResult;
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails("Could not find valid value for the parameter serviceCalledMessagingEnabled");
                        return false;
                    }

                    if (enableDisable.Equals("enabled")) 
                    {
                        // With messaging enabled, the previous step's result must be a non-empty
                        // string holding a JSON array of message entries.
                        if (!string.IsNullOrEmpty((String)Pipeline.LastResult))
                        {
                            string messageSetResponse = (string)Pipeline.LastResult;
                            //Removing the escape character \r which is disrupting the expected function of search
                            messageSetResponse = messageSetResponse.Replace("\\r\\n", "\\n");
                            // The escaped \r\n pair is collapsed before a lone \r is replaced; in
                            // the reverse order \r\n would become \n\n and add an extra line
                            // break.
                            messageSetResponse = messageSetResponse.Replace("\\r", "\\n");

                            // JArray.Parse throws unless the text is a top-level JSON array; that
                            // exception is logged and rethrown by the catch below.
                            result = JArray.Parse(messageSetResponse);
                        }
                        else
                        {
                            stepResult = Pipeline.LastResult;
                            Pipeline.Result = McoResultCode.Failed;
                            Pipeline.ResultReason = McoResultReason.InvalidInput;
                            AddResultDetails("Could not find valid value for the parameter serviceCalledMessagingEnabled");
                            return false;
                        }

                        //Get ServiceMessages Object which contains the language, message and description from the result
                        foreach (var message_ in result)
                        {
                            // Each entry's language token is serialized back to JSON text, for
                            // example the quoted "en", and searched for the device language as a
                            // substring; the first entry containing it is kept as a one-element
                            // array, and if none contains it, result stays the whole array.
                            if (JsonConvert.SerializeObject(message_.SelectToken("language")).Contains(language.ToString()))
                            {
                                result = new JArray(message_);
                                break;
                            }
                        }

                        //Iterating the result and store in variables
                        result.Select(item => new
                        {
                            language = (string)item["language"],
                            message = (string)item["message"],
                            description = (string)item["description"]
                        }).ToList().ForEach(x =>
                        {
                            // Each item overwrites the previous values, so the last item wins:
                            // with a match that is the chosen entry; otherwise it is the array's
                            // last entry, whose language then cannot equal the device language, so
                            // the check below fails. An empty array leaves title and description
                            // empty.
                            languageFromUser = x.language;
                            title = x.message;
                            description = x.description;
                        });

                    //The parameter title,description and languageFromUser  should not be empty
                    if (string.IsNullOrEmpty((String)description) || string.IsNullOrEmpty((String)title) || string.IsNullOrEmpty(languageFromUser))
                    {
                        stepResult = Pipeline.LastResult;
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails("The parameters description,title or languageFromUser is null or empty.Invalid input on PipelineStepServiceInvocationNotificationEnterprise ");
                        return false;
                    }

                    //The language from device should be equal to language parameter from customer
                    if (!language.Equals(languageFromUser))
                    {
                        stepResult = Pipeline.LastResult;
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        AddResultDetails("The language set on the device and passed from the user is different.Invalid input on PipelineStepServiceInvocationNotificationEnterprise");
                        return false;
                    }
                    }
                    else 
                    {
                        // Parameters should be empty if not empty will not parse as empty is not a legal value 
                        title = "";
                        description = "";
                    }
                // Add parameter description, title and enableDisable

                AddParamToPipeline("description", description);
                AddParamToPipeline("title", title);
                AddParamToPipeline("enableDisable", enableDisable);
                jsonformat = ServiceInvocationNotificationStructure((String)language, (String)title, (String)enableDisable, (String)description);
                }
                else
                {
                    // This path has no validation; a missing displayMessage makes
                    // ServiceInvocationNotificationStructure throw NullReferenceException, which
                    // the catch logs and rethrows.
                    Pipeline.Parameters.TryGetValue("title", out title);
                    Pipeline.Parameters.TryGetValue("description", out   description); 
                    Pipeline.Parameters.TryGetValue("language", out language);
                    Pipeline.Parameters.TryGetValue("displayMessage", out enableDisable);
                    jsonformat = ServiceInvocationNotificationStructure((String)language, (String)title, (String)enableDisable, (String)description);
                };

            }
            catch (Exception ex) 
            {
                // Errors are recorded in the result details and logged, then propagate to the
                // caller without Pipeline.Result being set here.
                AddingExceptionToResultDetails(ex);
                Log.Error("The details of error occured: exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                stepResult = "";
                throw ex;
            }

            stepResult = jsonformat;
            // The generated JSON replaces the request value as well as becoming the step result.
            Pipeline.ConfigItemRequest.Value = jsonformat;
            return true;
        }
        /// <summary>
        /// Written by the selection lambda in Execute and compared with the device language there.
        /// </summary>
        private string languageFromUser = "";
        /// <summary>
        /// Method to add description and value to Pipeline
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void AddParamToPipeline(string key, object value)
        {
            // An existing key receives the value object as is, while a new key gets its ToString
            // form, so a null value for a new key throws.
            if (Pipeline.Parameters.ContainsKey(key))
            {
                Pipeline.Parameters[key] = value;
            }
            else
            {
                Pipeline.Parameters.Add(key, value.ToString());
            }
        }
        
        /// <summary>
        /// ServiceInvocationNotificationStructure
        /// </summary>
        /// <param name="language"></param>
        /// <param name="title"></param>
        /// <param name="messagingEnabled"></param>
        /// <param name="description"></param>
        public string ServiceInvocationNotificationStructure(string language, string title, string messagingEnabled, string description)
        {
            //Changing the MessageEnabled value to pascal case for setOpration
            //Service Invocation Notification uses pascal case True/False for set operation and camel case true/false for get
            messagingEnabled = messagingEnabled.Equals("enabled") ? "True" : "False";
            // Only the exact string "enabled" becomes "True"; "disabled", "true" or anything else
            // becomes "False". The object also carries a fixed Version and a one-element messages
            // array.
            return JsonConvert.SerializeObject(
                 new ServiceInvocationNotificationProperty
                 {
                     Version = "1.0.0",
                     ServiceCalledMessagingEnabled = messagingEnabled,
                     ServiceMessages = ServiceMessagingEnterprise(language, title, description)
                 });
        }

        /// <summary>
        /// ServiceMessagingEnterprise
        /// </summary>
        /// <param name="language"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        private object ServiceMessagingEnterprise(string language, string title, string description)
        {
            // The properties are created in language, message, description order and then filled,
            // so the output is a one-element array whose entry has language, then title stored
            // under "message", then description, matching how Execute reads an entry.
            var messageObj = new JObject(new JProperty("language"),
                new JProperty("message"), new JProperty("description"));
            messageObj.Property("language").Value = language;
            messageObj.Property("message").Value = title;
            messageObj.Property("description").Value = description;
            var obj = new JArray() { messageObj };
            return obj;
        }

    }
}
