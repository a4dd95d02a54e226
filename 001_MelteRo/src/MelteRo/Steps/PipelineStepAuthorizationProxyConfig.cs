/*
 * Validates and flattens an authorization proxy configuration held in Pipeline.Parameters. Execute
 * reads each setting as a string and parses the AuthorizationAgent and GuestUserOverrides JSON
 * into separate values. It fails when required settings are missing, writes the extracted values
 * back into Pipeline.Parameters, and then checks GUID, integer range, domain and boolean formats.
 * Along the way it prunes the '|'-separated dictionaryKeyNames list of optional keys that have no
 * value. Every return passes Pipeline.LastResult through unchanged as stepResult, and the boolean
 * return value carries success or failure.
 */
using MelteRo.Pipes;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo;

namespace MelteRo.Steps
{
    /// <summary>
    /// PipelineStepAuthorizationProxyConfig class implements authentication agents
    /// </summary>
	internal class PipelineStepAuthorizationProxyConfig: PipelineStepRegisterAuthenticationAgent
    {
        /// <summary>
        /// Execute method to set authorization request parameters
        /// </summary>
        protected override bool Execute(out object stepResult)
        { 
            PipelineStep.Log.Debug("Entered PipelineStepAuthorizationProxyConfig");

            object tempdictionaryKeyNames;
            // popvalueUrl stays empty and is passed unchanged to each RemoveValueFromDictionary
            // call below.
            string popvalueUrl = string.Empty;

            Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out tempdictionaryKeyNames);

            // dictionaryKeyNames is split on '|', so "Id|Name|Domain" becomes ["Id", "Name",
            // "Domain"]; the removal calls below shrink this list when optional values turn out to
            // be absent.
            var dictionaryKeyName = (tempdictionaryKeyNames as string).Split('|').ToList();
            //Variable declaration
            object authorizationUri = null;
            // The JSON-derived values start as null so that an absent AuthorizationAgent or
            // GuestUserOverrides, or an absent property inside them, stays null; that null later
            // decides whether the value is copied into Pipeline.Parameters and whether its key is
            // pruned.
            object authorizationBinding = null; 
            object userName = null;
            object password = null;
            object authorizationConnectionTimeout = null; 
            object authorizationResponseTimeout = null;
            object domain = null;             
            object emailFromAddress = null;
            object emailDisplayName = null;
            object emailToAddresses = null; 
            object emailCCAddresses = null; 
            object emailBCCAddresses = null; 
            object emailSubject = null; 
            object emailMessage = null;
            object faxCompanyName = null;
            object faxBillingCode = null;
            // paramValues is reused as the out target of every lookup below, and each of the
            // locals declared without a value is assigned on both branches of its lookup.
            object paramValues;
            object id;
            object name;
            object serverContextId;
            object localizedName;
            object localizedDescription;
            object authorizationAgent;
            object guestUserOverrides;
            object permissionId;
            object addNewPermissionToGuestPermissionSet;
            object permissionToSignInMethodMap;
            object defaultSignInMethod;
            object enableSignInChoice;
            object enableChangeNotification;
            object changeNotificationMaxRetries;
            object changeNotificationRetryInterval;

            try
            {            

            // Each lookup uses "as string", so a parameter that exists but holds a non-string
            // object ends up null, exactly like one that is absent.
            if (Pipeline.Parameters.TryGetValue("Id", out paramValues))
                id = paramValues as string;
            else
                id = null;

            if (Pipeline.Parameters.TryGetValue("Name", out paramValues))
                name = paramValues as string;
            else
                name = null;

            if (Pipeline.Parameters.TryGetValue("ServerContextId", out paramValues))
                serverContextId = paramValues as string;
            else
                serverContextId = null;          

            if (Pipeline.Parameters.TryGetValue("LocalizedName", out paramValues))
                localizedName = paramValues as string;
            else
                localizedName = null;

            if (Pipeline.Parameters.TryGetValue("LocalizedDescription", out paramValues))
                localizedDescription = paramValues as string;
            else
                localizedDescription = null;

            if (Pipeline.Parameters.TryGetValue("AuthorizationAgent", out paramValues))
                authorizationAgent = paramValues as string;
            else
                authorizationAgent = null;

            if (Pipeline.Parameters.TryGetValue("GuestUserOverrides", out paramValues))
                guestUserOverrides = paramValues as string;
            else
                guestUserOverrides = null;

            if (Pipeline.Parameters.TryGetValue("PermissionId", out paramValues))
                permissionId = paramValues as string;
            else
                permissionId = null;


            if (Pipeline.Parameters.TryGetValue("AddNewPermissionToGuestPermissionSet", out paramValues))
                addNewPermissionToGuestPermissionSet = paramValues as string;
            else
                addNewPermissionToGuestPermissionSet =null;

            if (Pipeline.Parameters.TryGetValue("PermissionToSignInMethodMap", out paramValues))
                permissionToSignInMethodMap = paramValues as string;
            else
                permissionToSignInMethodMap = null;


            if (Pipeline.Parameters.TryGetValue("DefaultSignInMethod", out paramValues))
                defaultSignInMethod = paramValues as string;
            else
                defaultSignInMethod = null;


            if (Pipeline.Parameters.TryGetValue("EnableSignInChoice", out paramValues))
                enableSignInChoice = paramValues as string;
            else
                enableSignInChoice=null;

            if (Pipeline.Parameters.TryGetValue("EnableChangeNotification", out paramValues))
                enableChangeNotification = paramValues as string;
            else
                enableChangeNotification=null;

            if (Pipeline.Parameters.TryGetValue("ChangeNotificationMaxRetries", out paramValues))
                changeNotificationMaxRetries = paramValues as string;
            else
                changeNotificationMaxRetries = null;

            if (Pipeline.Parameters.TryGetValue("ChangeNotificationRetryInterval", out paramValues))
                changeNotificationRetryInterval = paramValues as string;
            else
                changeNotificationRetryInterval = null;

            // Add paramters to Dictionary
            Dictionary<string, object> remDictionary = new Dictionary<string, object>
                {
                    {"ServerContextId",serverContextId},
                    {"PermissionId" , permissionId },
                    {"PermissionToSignInMethodMap",permissionToSignInMethodMap },
                    {"GuestUserOverrides",guestUserOverrides }
                };


            // AuthorizationAgent is JSON of the form {"uri", "binding", "networkCredentials":
            // {"userName", "password", "domain"}, "connectionTimeout", "responseTimeout"}.
            // SelectToken returns null for a missing property and the ?. chain stops at a missing
            // networkCredentials object, so each absent piece stays null; malformed JSON throws
            // JsonReaderException, handled by the last catch.
            if (authorizationAgent!=null)
            {
                   JObject jobject = JObject.Parse(authorizationAgent.ToString());

                    authorizationUri = jobject?.SelectToken("uri");
                    authorizationBinding = jobject?.SelectToken("binding");
                    userName = jobject?.SelectToken("networkCredentials")?.SelectToken("userName");
                    password = jobject?.SelectToken("networkCredentials")?.SelectToken("password");
                    authorizationConnectionTimeout = jobject?.SelectToken("connectionTimeout");
                    authorizationResponseTimeout = jobject?.SelectToken("responseTimeout");
                    domain = jobject?.SelectToken("networkCredentials")?.SelectToken("domain");
               
            }

            // A binding absent from the agent JSON, or no agent at all, becomes "Soap12", so
            // AuthorizationBinding is never null when the values are copied below.
            authorizationBinding = (authorizationBinding == null) ? "Soap12" : authorizationBinding;

            if (guestUserOverrides != null)
            {     

                // GuestUserOverrides is optional; emailFromAddress is a nested object whose
                // emailAddress and emailDisplayName are read separately, and each missing field
                // stays null and is skipped when copying.
                JObject jobject = JObject.Parse(guestUserOverrides.ToString());
                    faxCompanyName = jobject?.SelectToken("faxCompanyName");
                    faxBillingCode = jobject?.SelectToken("faxBillingCode");
                    emailFromAddress = jobject?.SelectToken("emailFromAddress")?.SelectToken("emailAddress");
                    emailDisplayName = jobject?.SelectToken("emailFromAddress")?.SelectToken("emailDisplayName");
                    emailToAddresses = jobject?.SelectToken("emailToAddresses");
                    emailCCAddresses = jobject?.SelectToken("emailCCAddresses");
                    emailBCCAddresses = jobject?.SelectToken("emailBCCAddresses");
                    emailSubject = jobject?.SelectToken("emailSubject");
                    emailMessage = jobject?.SelectToken("emailMessage");
            }
            // Dictionary added to get the missing parameters
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>
                {
                    { "AuthorizationAgent",authorizationAgent },
                    { "Name",name },
                    { "LocalizedName",localizedName },
                    { "LocalizedDescription",localizedDescription },
                    { "Id" ,id },
                    { "EnableSignInChoice" , enableSignInChoice },
                    { "AuthorizationUri",authorizationUri },
                    { "AuthorizationConnectionTimeout",authorizationConnectionTimeout },
                    { "AuthorizationResponseTimeout",authorizationResponseTimeout },
                    { "AddNewPermissionToGuestPermissionSet",addNewPermissionToGuestPermissionSet },
                    { "DefaultSignInMethod",defaultSignInMethod },                   
                    {"EnableChangeNotification",enableChangeNotification },
                    { "UserName",userName },
                    { "Password",password },
                    {"ChangeNotificationMaxRetries",changeNotificationMaxRetries},
                    {"ChangeNotificationRetryInterval",changeNotificationRetryInterval },
                };

            // keyValuePairs lists the settings whose absence fails the step, while Domain, the
            // binding and the guest override fields are left out of it; a returned text of "Id,
            // Name" produces "Parameter(s) Id, Name not supplied".
            string missingParams = VerifyMissingParamaters(keyValuePairs);

            if (!string.IsNullOrEmpty(missingParams))
            {
                stepResult = Pipeline.LastResult;
                string missingParamsMessage = "Parameter(s) "+ missingParams + " not supplied";
                Log.Info(missingParamsMessage);
                AddResultDetails(missingParamsMessage);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                return false;
            }

             // add particular parameter to pipeline
            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    {"AuthorizationUri",authorizationUri},
                    {"AuthorizationBinding",authorizationBinding},
                    {"UserName",userName},
                    {"Password",password} ,
                    {"AuthorizationConnectionTimeout",authorizationConnectionTimeout},
                    {"AuthorizationResponseTimeout",authorizationResponseTimeout },
                    {"Domain",domain},
                    {"EmailFromAddress",emailFromAddress},
                    {"EmailDisplayName",emailDisplayName},
                    {"EmailToAddresses",emailToAddresses},
                    {"EmailCCAddresses",emailCCAddresses},
                    {"EmailBCCAddresses",emailBCCAddresses },
                    {"EmailSubject",emailSubject},
                    {"EmailMessage",emailMessage},
                    {"FaxCompanyName",faxCompanyName },
                    {"FaxBillingCode",faxBillingCode }
                };
            // Only non-null values are copied, each as text: a JToken holding a JSON string gives
            // the bare string, while an array such as emailToAddresses gives its JSON text. The
            // copy runs before the format and range checks, so a later failure returns with these
            // entries already in Pipeline.Parameters.
            foreach (KeyValuePair<string, object> item in values)
            {
                if (item.Value != null) Pipeline.Parameters.Add(item.Key, item.Value.ToString());
            }
          
                // remDictionary holds ServerContextId, PermissionId, PermissionToSignInMethodMap
                // and GuestUserOverrides; for each of them that is null its key is removed from
                // dictionaryKeyName, so a request without PermissionId drops "PermissionId" from
                // the list.
                GroupRemovalFromDictionary(remDictionary, dictionaryKeyName, popvalueUrl);

                // The parsed GUIDs are discarded: these calls only validate format, and a
                // malformed Id or DefaultSignInMethod throws FormatException, which the first
                // catch turns into the GUID error.
                Guid.Parse(id.ToString());
                Guid.Parse(defaultSignInMethod.ToString());
                // Convert.ToInt32 parses these strings with the current culture and throws
                // FormatException on non-numeric text, which the catch reports as an integer
                // error; "5" passes the 0-5 retry check while "6" fails it.
                int maxRetries = Convert.ToInt32(changeNotificationMaxRetries);
                if (maxRetries <0 || maxRetries > 5)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("ChangeNotificationMaxRetries should be within the range 0-5", McoTranslation.Message.McoResultReason.InvalidInput);  
                }

                // The retry interval must be 1-300, so "0" fails here even though 0 is accepted
                // for the retry count above.
                int retryInterval = Convert.ToInt32(changeNotificationRetryInterval);
                if (retryInterval < 1 || retryInterval > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("ChangeNotificationRetryInterval should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // The timeouts are JTokens from the agent JSON; JValue implements IConvertible, so
                // a JSON 30 and "30" both give 30. Both must lie in 1-300, so a connection timeout
                // of 30 with a response timeout of 400 fails the step.
                int connectionTimeout = Convert.ToInt32(authorizationConnectionTimeout);
                int responseTimeout = Convert.ToInt32(authorizationResponseTimeout);
                if (connectionTimeout < 1 || connectionTimeout > 300 || responseTimeout < 1 || responseTimeout > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("AuthorizationConnectionTimeout and AuthorizationResponseTimeout should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // A null domain drops "Domain" from the key list; a malformed one records an
                // error and the step fails.
                if (!CheckDomain(domain))
                {
                    if (domain != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }

                    RemoveValueFromDictionary(dictionaryKeyName, "Domain", popvalueUrl);
                }


                // bool.Parse accepts true or false in any letter case and ignores surrounding
                // white space, so "TRUE" is stored back as "true"; any other text throws
                // FormatException. The indexer replaces the raw strings read earlier under these
                // keys.
                Pipeline.Parameters["AddNewPermissionToGuestPermissionSet"] = bool.Parse(addNewPermissionToGuestPermissionSet.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnableSignInChoice"] = bool.Parse(enableSignInChoice.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnableChangeNotification"] = bool.Parse(enableChangeNotification.ToString()).ToString().ToLower();

                // The credential keys are pruned only as a pair when both are absent; if either
                // one was supplied, both stay in the key list.
                if (userName == null && password == null)
                {
                    RemoveValueFromDictionary(dictionaryKeyName, "UserName", popvalueUrl);
                    RemoveValueFromDictionary(dictionaryKeyName, "Password", popvalueUrl);
                }

                stepResult = Pipeline.LastResult;

                return true; 

            }

            catch(FormatException exception)
            {
                // The catch branch is chosen by the exception's message text: the Guid.Parse and
                // bool.Parse wordings pick their own errors, and any other FormatException is
                // reported as an integer conversion failure.
                if (exception.Message.Contains("Guid should contain 32 digits with 4 dashes"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter Id or DefaultSignInMethod passed for PipelineStepAuthorizationProxyConfig not in proper format of guid.", McoTranslation.Message.McoResultReason.InvalidInput);                
                }
                else if (exception.Message.Contains("String was not recognized as a valid Boolean"))
                {
                    stepResult = Pipeline.LastResult;
                    PipelineStep.Log.Info("Values of parameters AddNewPermissionToGuestPermissionSet, EnableSignInChoice and EnableChangeNotification should be true or false");
                   return ReturnError("Parameters AddNewPermissionToGuestPermissionSet, EnableSignInChoice and EnableChangeNotification passed for PipelineStepAuthorizationProxyConfig not in proper boolean format.", McoTranslation.Message.McoResultReason.InvalidInput);
                }
                else
                {
                    PipelineStep.Log.Info("Exception occured while converting to integer in PipelineStepAuthorizationProxyConfig");
                    stepResult = Pipeline.LastResult;
                    return ReturnError("AuthorizationConnectionTimeout, AuthorizationResponseTimeout, ChangeNotificationMaxRetries and ChangeNotificationRetryInterval accepts integer value", McoTranslation.Message.McoResultReason.InvalidInput);                 
                }
            }
            catch (JsonReaderException exception)
            {
                // This branch covers JObject.Parse failures on AuthorizationAgent or
                // GuestUserOverrides and puts only a generic JSON message into the result details.
                PipelineStep.Log.Info("Exception occured while parsing the Json: "+exception.Message);
                stepResult = Pipeline.LastResult;
                AddResultDetails("The json was not in proper format");
                return false;
            }

            }
        /// <summary>
        /// Removes from keyNames the key of each entry in values whose value is null, passing
        /// keyValue through unchanged; entries that hold a value leave the list alone. Only
        /// keyNames is changed, never the dictionary being iterated.
        /// </summary>
        protected void GroupRemovalFromDictionary(Dictionary<string, object> values, List<string> keyNames, string keyValue)
        {
            foreach (var item in values)
            {
                if (item.Value == null)
                    RemoveValueFromDictionary(keyNames, item.Key, keyValue);
            }
        }

    }
}
