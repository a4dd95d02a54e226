/*
 * Validates and flattens a quota proxy configuration held in Pipeline.Parameters. Execute reads
 * the settings as strings and parses three JSON objects, QuotaAgent and the StartJob and
 * LimitReached user prompt targets, into individual values with default bindings. It fails when
 * required settings are missing, copies the extracted values back into Pipeline.Parameters, then
 * checks GUID, boolean, integer range and domain formats. Optional keys with no value are removed
 * from the '|'-separated dictionaryKeyNames list. ReturnError records a failure and returns false,
 * CheckDomain uses it for a malformed domain, and every return from Execute passes
 * Pipeline.LastResult through as stepResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelteRo.Pipes;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepSetQuotaProxyConfiguration : PipelineStepOwnedAccessory
    {
        protected override bool Execute(out object stepResult)
        {
            object tempdictionaryKeyNames;
            string popvalueUrl = string.Empty;

            Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out tempdictionaryKeyNames);
            
            // dictionaryKeyNames is split on '|', e.g. "Id|Domain|ServerContextId" becomes three
            // keys; the removal calls near the end shrink this list for optional values that are
            // absent, each time passing the empty popvalueUrl.
            var dictionaryKeyName = (tempdictionaryKeyNames as string).Split('|').ToList();

            // Values taken from the three JSON objects start as null, so an absent object or
            // property stays null and is later skipped when copying and, where optional, pruned
            // from the key list.
            object quotaAgentUri = null;
            object quotaAgentBinding = null;
            object userName = null;
            object password = null;
            object quotaAgentConnectionTimeout = null;
            object quotaAgentResponseTimeout = null;
            object domain = null;
            object webUriStartJobUserPromptTarget = null;
            object webBindingStartJobUserPromptTarget = null;
            object userNameStartJobUserPromptTarget = null;
            object passwordStartJobUserPromptTarget = null;
            object domainStartJobUserPromptTarget = null;
            object initialPostQueryFormatStringStartJobUserPromptTarget = null;
            object webUriLimitReachedUserPromptTarget = null;
            object webBindingLimitReachedUserPromptTarget = null;
            object userNameLimitReachedUserPromptTarget = null;
            object passwordLimitReachedUserPromptTarget = null;
            object domainLimitReachedUserPromptTarget = null;
            object initialPostQueryFormatStringLimitReachedUserPromptTarget = null;

            object paramValues;
            // These locals have no initial value; each is assigned on both branches of its lookup
            // below.
            object id, name, serverContextId, localizedName, localizedDescription, enablePostAuthCreditsStringCheck,
                   enableStartJobPrePromptCheck, reconcileMaxRetries, reconcileRetryInterval,
                   quotaAgent, startJobUserPromptTarget, limitReachedUserPromptTarget;

            // The try spans parsing and validation, so a FormatException or JsonReaderException
            // from any step reaches the catches below.
            try
            {
             
            // "as string" makes a non-string parameter value null, the same as an absent one.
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

            if (Pipeline.Parameters.TryGetValue("EnablePostAuthCreditsStringCheck", out paramValues))
                enablePostAuthCreditsStringCheck = paramValues as string;
            else
                enablePostAuthCreditsStringCheck = null;

            if (Pipeline.Parameters.TryGetValue("EnableStartJobPrePromptCheck", out paramValues))
                enableStartJobPrePromptCheck = paramValues as string;
            else
                enableStartJobPrePromptCheck = null;

            if (Pipeline.Parameters.TryGetValue("ReconcileMaxRetries", out paramValues))
                reconcileMaxRetries = paramValues as string;
            else
                reconcileMaxRetries = null;

            if (Pipeline.Parameters.TryGetValue("ReconcileRetryInterval", out paramValues))
                reconcileRetryInterval = paramValues as string;
            else
                reconcileRetryInterval = null;

            if (Pipeline.Parameters.TryGetValue("QuotaAgent", out paramValues))
                quotaAgent = paramValues as string;
            else
                quotaAgent = null;

            if (Pipeline.Parameters.TryGetValue("StartJobUserPromptTarget", out paramValues))
                startJobUserPromptTarget = paramValues as string;
            else
                startJobUserPromptTarget = null;

            if (Pipeline.Parameters.TryGetValue("LimitReachedUserPromptTarget", out paramValues))
                limitReachedUserPromptTarget = paramValues as string;
            else
                limitReachedUserPromptTarget = null;

            // QuotaAgent has the form {"uri", "binding", "networkCredentials": {"userName",
            // "password", "domain"}, "connectionTimeout", "responseTimeout"}; a missing property,
            // or a missing networkCredentials object through the ?. chain, leaves its value null,
            // and malformed JSON throws JsonReaderException handled by the last catch.
            if (quotaAgent != null)
            {
                JObject jobject = JObject.Parse(quotaAgent.ToString());
                quotaAgentUri = jobject?.SelectToken("uri");
                quotaAgentBinding = jobject?.SelectToken("binding");
                userName = jobject?.SelectToken("networkCredentials")?.SelectToken("userName");
                password = jobject?.SelectToken("networkCredentials")?.SelectToken("password");
                quotaAgentConnectionTimeout = jobject?.SelectToken("connectionTimeout");
                quotaAgentResponseTimeout = jobject?.SelectToken("responseTimeout");
                domain = jobject?.SelectToken("networkCredentials")?.SelectToken("domain");
            }
            // No binding in the agent JSON, or no agent at all, gives "Soap12".
            quotaAgentBinding = (quotaAgentBinding == null) ? "Soap12" : quotaAgentBinding;

            if (startJobUserPromptTarget != null)
            {
                // The prompt target has the form {"webApplication": {"uri", "binding",
                // "networkCredentials": {...}}, "initialPostQueryFormatString"}; without
                // webApplication every value nested under it stays null.
                JObject jobject = JObject.Parse(startJobUserPromptTarget.ToString());
                webUriStartJobUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("uri");
                webBindingStartJobUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("binding");
                userNameStartJobUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("userName");
                passwordStartJobUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("password");
                domainStartJobUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("domain");
                initialPostQueryFormatStringStartJobUserPromptTarget = jobject?.SelectToken("initialPostQueryFormatString");
            }
            // Prompt target bindings default to "Plain", not to the agent's "Soap12".
            webBindingStartJobUserPromptTarget = (webBindingStartJobUserPromptTarget == null) ? "Plain" : webBindingStartJobUserPromptTarget;

            if (limitReachedUserPromptTarget != null)
            {
                // LimitReachedUserPromptTarget is read with the same paths as the start-job target
                // into its own set of values.
                JObject jobject = JObject.Parse(limitReachedUserPromptTarget.ToString());
                webUriLimitReachedUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("uri");
                webBindingLimitReachedUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("binding");
                userNameLimitReachedUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("userName");
                passwordLimitReachedUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("password");
                domainLimitReachedUserPromptTarget = jobject?.SelectToken("webApplication")?.SelectToken("networkCredentials")?.SelectToken("domain");
                initialPostQueryFormatStringLimitReachedUserPromptTarget = jobject?.SelectToken("initialPostQueryFormatString");
            }
            webBindingLimitReachedUserPromptTarget = (webBindingLimitReachedUserPromptTarget == null) ? "Plain" : webBindingLimitReachedUserPromptTarget;

            Dictionary<string, object> valuesPost = new Dictionary<string, object>
                {
                    {"Id",id},
                    {"Name" , name },
                    {"LocalizedName",localizedName },
                    {"LocalizedDescription",localizedDescription },
                    {"EnablePostAuthCreditsStringCheck",enablePostAuthCreditsStringCheck },
                    {"EnableStartJobPrePromptCheck",enableStartJobPrePromptCheck },
                    {"ReconcileMaxRetries",reconcileMaxRetries },
                    {"ReconcileRetryInterval",reconcileRetryInterval },
                    {"UserNameStartJobUserPromptTarget",userNameStartJobUserPromptTarget },
                    {"PasswordStartJobUserPromptTarget",passwordStartJobUserPromptTarget },
                    {"UserNameLimitReachedUserPromptTarget",userNameLimitReachedUserPromptTarget },
                    {"PasswordLimitReachedUserPromptTarget",passwordLimitReachedUserPromptTarget },
                    {"UserName",userName },
                    {"Password",password },
                    {"QuotaAgentUri",quotaAgentUri },
                    {"QuotaAgentBinding",quotaAgentBinding },
                    {"QuotaAgentConnectionTimeout",quotaAgentConnectionTimeout },
                    {"QuotaAgentResponseTimeout",quotaAgentResponseTimeout },
                    {"WebUriStartJobUserPromptTarget",webUriStartJobUserPromptTarget },
                    {"WebBindingStartJobUserPromptTarget", webBindingStartJobUserPromptTarget },
                    {"WebUriLimitReachedUserPromptTarget",webUriLimitReachedUserPromptTarget },
                    {"WebBindingLimitReachedUserPromptTarget",webBindingLimitReachedUserPromptTarget }
                };
            // valuesPost lists the settings whose absence fails the step; the three bindings in it
            // are never null because of the defaults above, while the three domains,
            // ServerContextId and both InitialPostQueryFormatString values are left out and
            // treated as optional further down.
            string missingParams = VerifyMissingParamaters(valuesPost);

            // A non-empty list fails the step with InvalidInput before anything is written to
            // Pipeline.Parameters.
            if (!string.IsNullOrEmpty(missingParams))
            {
                stepResult = Pipeline.LastResult;
                // A returned text of "Id, Name" yields "Parameter(s) Id, Name not supplied".
                string missingParamsMessage = "Parameter(s) " + missingParams + " not supplied";
                Log.Info(missingParamsMessage);
                AddResultDetails(missingParamsMessage);
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                return false;
            }

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    {"QuotaAgentUri",quotaAgentUri },
                    {"QuotaAgentBinding",quotaAgentBinding },
                    {"UserName",userName },
                    {"Password",password },
                    {"QuotaAgentConnectionTimeout",quotaAgentConnectionTimeout },
                    {"QuotaAgentResponseTimeout",quotaAgentResponseTimeout },
                    {"Domain",domain },
                    {"WebUriStartJobUserPromptTarget",webUriStartJobUserPromptTarget },
                    {"WebBindingStartJobUserPromptTarget",webBindingStartJobUserPromptTarget },
                    {"UserNameStartJobUserPromptTarget",userNameStartJobUserPromptTarget },
                    {"PasswordStartJobUserPromptTarget",passwordStartJobUserPromptTarget },
                    {"DomainStartJobUserPromptTarget",domainStartJobUserPromptTarget },
                    {"InitialPostQueryFormatStringStartJobUserPromptTarget",initialPostQueryFormatStringStartJobUserPromptTarget },
                    {"WebUriLimitReachedUserPromptTarget",webUriLimitReachedUserPromptTarget },
                    {"WebBindingLimitReachedUserPromptTarget",webBindingLimitReachedUserPromptTarget },
                    {"UserNameLimitReachedUserPromptTarget",userNameLimitReachedUserPromptTarget },
                    {"PasswordLimitReachedUserPromptTarget",passwordLimitReachedUserPromptTarget },
                    {"DomainLimitReachedUserPromptTarget",domainLimitReachedUserPromptTarget },
                    {"InitialPostQueryFormatStringLimitReachedUserPromptTarget",initialPostQueryFormatStringLimitReachedUserPromptTarget }
                };
            // Only non-null values are copied, each as text via ToString; this happens before the
            // format and range checks, so a later failure returns with these entries already in
            // Pipeline.Parameters.
            foreach (KeyValuePair<string, object> item in values)
            {
                if (item.Value != null) Pipeline.Parameters.Add(item.Key, item.Value.ToString());
            }

                // The parsed GUID is discarded; the call only validates Id, and a malformed value
                // throws FormatException that the first catch turns into the GUID error.
                Guid.Parse(id.ToString());

                // bool.Parse accepts true or false in any letter case, so "True" is stored back as
                // "true"; other text throws FormatException.
                Pipeline.Parameters["EnablePostAuthCreditsStringCheck"] = bool.Parse(enablePostAuthCreditsStringCheck.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnableStartJobPrePromptCheck"] = bool.Parse(enableStartJobPrePromptCheck.ToString()).ToString().ToLower();

                // Convert.ToInt32 throws FormatException on non-numeric text, reported by the
                // catch as an integer error; "5" passes the 0-5 check and "6" fails it.
                int maxRetries = Convert.ToInt32(reconcileMaxRetries);
                if (maxRetries < 0 || maxRetries > 5)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatMaxConsecutiveRetries should be within the range 0-5", McoTranslation.Message.McoResultReason.InvalidInput);
                }


                // The interval must be 1-300, so "0" fails here although 0 retries is allowed
                // above.
                int retryInterval = Convert.ToInt32(reconcileRetryInterval);
                if (retryInterval < 1 || retryInterval > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatRetryInterval should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // The timeouts are JTokens; JValue implements IConvertible, so a JSON 30 or "30"
                // both convert to 30. Both must lie in 1-300, so either one at 0 or 301 fails the
                // step.
                int connectionTimeout = Convert.ToInt32(quotaAgentConnectionTimeout);
                int responseTimeout = Convert.ToInt32(quotaAgentResponseTimeout);
                if (connectionTimeout < 1 || connectionTimeout > 300 || responseTimeout < 1 || responseTimeout > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("StatConnectionTimeout and StatResponseTimeout should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // Domains are optional: a null domain is removed from the key list, while a
                // malformed one records an InvalidInput error and fails the step.
                if (!CheckDomain(domain))
                {
                    // For a malformed domain CheckDomain has already recorded the InvalidInput
                    // error, so this branch only returns false; a null domain falls through to
                    // pruning.
                    if (domain != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }
                    RemoveValueFromDictionary(dictionaryKeyName, "Domain", popvalueUrl);
                }

                // The start-job and limit-reached domains follow the same rule as Domain, each
                // pruning its own key when null.
                if (!CheckDomain(domainStartJobUserPromptTarget))
                {
                    if (domainStartJobUserPromptTarget != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }
                    RemoveValueFromDictionary(dictionaryKeyName, "DomainStartJobUserPromptTarget", popvalueUrl);
                }

                if (!CheckDomain(domainLimitReachedUserPromptTarget))
                {
                    if (domainLimitReachedUserPromptTarget != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }
                    RemoveValueFromDictionary(dictionaryKeyName, "DomainLimitReachedUserPromptTarget", popvalueUrl);
                }

                // The InitialPostQueryFormatString values have no format check; each key is simply
                // removed from the list when its value is null.
                if (initialPostQueryFormatStringStartJobUserPromptTarget == null)
                    RemoveValueFromDictionary(dictionaryKeyName, "InitialPostQueryFormatStringStartJobUserPromptTarget", popvalueUrl);

                if(initialPostQueryFormatStringLimitReachedUserPromptTarget == null)
                    RemoveValueFromDictionary(dictionaryKeyName, "InitialPostQueryFormatStringLimitReachedUserPromptTarget", popvalueUrl);

                // ServerContextId is not part of valuesPost, so its absence only removes its key.
                if (serverContextId == null)
                    RemoveValueFromDictionary(dictionaryKeyName, "ServerContextId", popvalueUrl);


                // Each of the three credential pairs is pruned only when both its user name and
                // password are absent; if either is present, both keys stay.
                if (userName == null && password == null)
                {
                    RemoveValueFromDictionary(dictionaryKeyName, "UserName", popvalueUrl);
                    RemoveValueFromDictionary(dictionaryKeyName, "Password", popvalueUrl);
                }

                if (userNameStartJobUserPromptTarget == null && passwordStartJobUserPromptTarget == null)
                {
                    RemoveValueFromDictionary(dictionaryKeyName, "UserNameStartJobUserPromptTarget", popvalueUrl);
                    RemoveValueFromDictionary(dictionaryKeyName, "PasswordStartJobUserPromptTarget", popvalueUrl);
                }

                if (userNameLimitReachedUserPromptTarget == null && passwordLimitReachedUserPromptTarget == null)
                {
                    RemoveValueFromDictionary(dictionaryKeyName, "UserNameLimitReachedUserPromptTarget", popvalueUrl);
                    RemoveValueFromDictionary(dictionaryKeyName, "PasswordLimitReachedUserPromptTarget", popvalueUrl);
                }

                // Here Pipeline.Parameters holds the flattened values and normalized booleans, and
                // dictionaryKeyName has lost the keys of absent optional values.
                stepResult = Pipeline.LastResult;
                return true;


            }
            catch (FormatException exception)
            {
                // The branch is chosen from the exception's message text: the Guid.Parse and
                // bool.Parse wordings select their own errors, and any other FormatException is
                // reported as a failed integer conversion.
                if (exception.Message.Contains("Guid should contain 32 digits with 4 dashes"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter Id for SetQuotaProxyConfiguration not in proper format of guid.", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                else if (exception.Message.Contains("String was not recognized as a valid Boolean"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter EnablePostAuthCreditsStringCheck,EnableStartJobPrePromptCheck accepts boolean value", McoTranslation.Message.McoResultReason.InvalidInput);
                }
                else
                {
                    PipelineStep.Log.Info("Exception occured while converting to integer");
                    stepResult = Pipeline.LastResult;
                    return ReturnError("ReconcileMaxRetries, ReconcileRetryInterval, QuotaAgentConnectionTimeout and QuotaAgentResponseTimeout accepts integer value", McoTranslation.Message.McoResultReason.InvalidInput);
                }
            }
            catch (JsonReaderException exception)
            {
                // Covers JObject.Parse failures on QuotaAgent or either prompt target; only a
                // generic JSON message goes into the result details.
                PipelineStep.Log.Info("Exception occured while parsing the Json: "+exception.Message);
                stepResult = Pipeline.LastResult;
                AddResultDetails("The json was not in proper format");
                return false;
            }
        }

        /// <summary>
        /// Marks ConfigItemResponse as Failed with the given reason, logs the message as an error
        /// and adds it to the result details; it always returns false so callers can return its
        /// result directly.
        /// </summary>
        private bool ReturnError(string message, McoTranslation.Message.McoResultReason value)
        {
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = value;
            PipelineStep.Log.Error(message);
            AddResultDetails(message);

            return false;
        }
        /// <summary>
        /// Returns false for null. The regex is unanchored, so it matches when any letter
        /// appears anywhere in the text; on no match it records an error and returns false.
        /// </summary>
        private bool CheckDomain(object value)
        {
            // A null value is matched as an empty string because Regex.IsMatch rejects null input,
            // and the match is computed before the null check below.
            bool check = Regex.IsMatch((value == null) ? string.Empty : value?.ToString(), 
                  @"(([a-zA-Z]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)*[a-zA-Z]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?)");
            if (value == null)
                return false;
            // One letter anywhere is enough, so "corp.local" and "1a" both pass, while "123" or
            // "-.-" reach ReturnError.
            if (!check)
                return ReturnError(value?.ToString() + "is not in proper format", McoTranslation.Message.McoResultReason.InvalidInput);

            return true;
        }
    }
}
