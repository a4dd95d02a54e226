/*
 * Validates the inputs of an authentication-agent registration item and trims the shared
 * "dictionaryKeyNames" list before later steps use it. It overrides Execute entirely, so Operand
 * plays no part, and inherits RemoveValueFromDictionary from PipelineStepOwnedAccessory. Execute
 * checks that sixteen values are present, that AgentId is a GUID and that four integers fall
 * within their ranges. It then removes the keys of absent optional values and rewrites the two
 * enable flags as lowercase "true" or "false". Most failures go through ReturnError, which marks
 * the item Failed with the given reason and records the message.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// Class to validate step inputs of RegisterAuthenticationAgent step
    /// </summary>
    internal class PipelineStepRegisterAuthenticationAgent : PipelineStepOwnedAccessory
    {
        /// <see cref="PipelineStep.Execute"/>
        protected override bool Execute(out object stepResult)
        {
            // Only FormatException is caught below; any other exception, including one raised by
            // this split, propagates to the pipeline.
            Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out object dictionaryKeyNames);
            List<string> keyNames = (dictionaryKeyNames as string).Split('|').ToList();
            string keyValue = string.Empty;
            try
            {
                Pipeline.Parameters.TryGetValue("AgentId", out object agentId);

                Pipeline.Parameters.TryGetValue("Name", out object name);
                
                Pipeline.Parameters.TryGetValue("ServerContextId", out object serverContextId);
                
                Pipeline.Parameters.TryGetValue("LocalizedName", out object localizedName);

                Pipeline.Parameters.TryGetValue("LocalizedDescription", out object localizedDescription);

                Pipeline.Parameters.TryGetValue("EnablePrePromptCheck", out object enablePrePromptCheck);

                Pipeline.Parameters.TryGetValue("EnableSignoutNotification", out object enableSignoutNotification);

                Pipeline.Parameters.TryGetValue("SignoutNotificationMaxRetries", out object signoutNotificationMaxRetries);

                Pipeline.Parameters.TryGetValue("SignoutNotificationRetryInterval", out object signoutNotificationRetryInterval);

                Pipeline.Parameters.TryGetValue("WebAppUri", out object webAppUri);

                Pipeline.Parameters.TryGetValue("WebAppBinding", out object webAppBinding);

                Pipeline.Parameters.TryGetValue("WebAppUserName", out object webAppUserName);

                Pipeline.Parameters.TryGetValue("WebAppPassword", out object webAppPassword);

                Pipeline.Parameters.TryGetValue("WebAppDomain", out object webAppDomain);

                Pipeline.Parameters.TryGetValue("AuthUri", out object authUri);

                Pipeline.Parameters.TryGetValue("AuthBinding", out object authBinding);
                
                Pipeline.Parameters.TryGetValue("AuthConnectionTimeout", out object connectionTimeout);
                
                Pipeline.Parameters.TryGetValue("AuthResponseTimeout", out object responseTimeout);
                
                Pipeline.Parameters.TryGetValue("UserName", out object userName);
                
                Pipeline.Parameters.TryGetValue("Password", out object password);
                
                Pipeline.Parameters.TryGetValue("Domain", out object domain);
                
                Pipeline.Parameters.TryGetValue("InitialPostQueryFormatString", out object initialPostQueryFormatString);

                authBinding = authBinding == null ? "Soap12" : authBinding;
                webAppBinding = webAppBinding == null ? "Plain" : webAppBinding;

                var parameters = new Dictionary<string, object>()
                {
                    { "AgentId", agentId },
                    { "Name", name },
                    { "LocalizedName", localizedName },
                    { "LocalizedDescription", localizedDescription },
                    { "EnablePrePromptCheck", enablePrePromptCheck },
                    { "EnableSignoutNotification", enableSignoutNotification },
                    { "SignoutNotificationMaxRetries", signoutNotificationMaxRetries },
                    { "SignoutNotificationRetryInterval", signoutNotificationRetryInterval },
                    { "WebAppUri", webAppUri },
                    { "AuthUri", authUri },
                    { "AuthConnectionTimeout", connectionTimeout },
                    { "AuthResponseTimeout", responseTimeout },
                    { "UserName", userName },
                    { "Password", password },
                    { "WebAppUserName", webAppUserName },
                    { "WebAppPassword", webAppPassword }
                };

                // A non-empty result names the missing required values; ServerContextId, both
                // bindings, both domains and InitialPostQueryFormatString are left out of this
                // check.
                var missingParameter = VerifyMissingParamaters(parameters);
                if (!string.IsNullOrEmpty(missingParameter))
                {
                    stepResult = Pipeline.LastResult;
                    string value = "Parameter(s) " + missingParameter + " not supplied";
                    Log.Info(value);
                    AddResultDetails(value);
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return false;
                }

                // Parsed only to validate the value; a malformed AgentId throws FormatException,
                // which the handler below recognizes by its message text.
                Guid.Parse(agentId.ToString());

                // Retries accept 0 to 5 inclusive, so 0 passes and 6 fails; the retry interval and
                // both timeouts accept 1 to 300.
                var mxRetries = Convert.ToInt32(signoutNotificationMaxRetries);
                if (mxRetries < 0 || mxRetries > 5)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("SignoutNotificationMaxRetries should be within the range 0-5", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                var notificationRetryInterval = Convert.ToInt32(signoutNotificationRetryInterval);
                if (notificationRetryInterval < 1 || notificationRetryInterval > 300)
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("SignoutNotificationRetryInterval should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // The timeouts are checked after the two retry values, so a bad retry count is
                // reported first even when a timeout is also out of range.
                int connectionTime = Convert.ToInt32(connectionTimeout);
                int responseTime = Convert.ToInt32(responseTimeout);

                if (connectionTime < 1 || connectionTime > 300 || responseTime < 1 || responseTime > 300) 
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("AuthConnectionTimeout and AuthResponseTimeout should be within the range 1-300", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // A null domain removes the "Domain" key. A domain that fails the pattern logs an
                // error and the step fails.
                if (!CheckDomain(domain))
                {
                    if (domain != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }

                    RemoveValueFromDictionary(keyNames, "Domain", keyValue);
                }

                // WebAppDomain follows the same rule as Domain: null drops its key, and a
                // non-matching value has already been recorded by CheckDomain before the step
                // fails.
                if (!CheckDomain(webAppDomain))
                {
                    if (webAppDomain != null)
                    {
                        stepResult = Pipeline.LastResult;
                        return false;
                    }

                    RemoveValueFromDictionary(keyNames, "WebAppDomain", keyValue);
                }

                // The keys of each credential pair are dropped only when both the name and the
                // password are absent.
                if (userName == null && password == null)
                {
                    RemoveValueFromDictionary(keyNames, "UserName", keyValue);
                    RemoveValueFromDictionary(keyNames, "Password", keyValue);
                }

                if (webAppUserName == null && webAppPassword == null)
                {
                    RemoveValueFromDictionary(keyNames, "WebAppUserName", keyValue);
                    RemoveValueFromDictionary(keyNames, "WebAppPassword", keyValue);
                }

                // InitialPostQueryFormatString is optional; without it, its key leaves the list.
                if (initialPostQueryFormatString == null)
                {
                    RemoveValueFromDictionary(keyNames, "InitialPostQueryFormatString", keyValue);
                }
                
                // bool.Parse ignores letter case, so "TRUE" or "True" is stored back as "true";
                // any other text throws FormatException with the Boolean message. These
                // conversions run after every range check, so a bad flag is reported only when
                // everything else has passed.
                Pipeline.Parameters["EnablePrePromptCheck"] = bool.Parse(enablePrePromptCheck.ToString()).ToString().ToLower();
                Pipeline.Parameters["EnableSignoutNotification"] = bool.Parse(enableSignoutNotification.ToString()).ToString().ToLower();
                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (FormatException exp)
            {
                // The handler picks its error by message text: the GUID message from Guid.Parse,
                // the Boolean message from bool.Parse, and any other text as an integer format
                // error.
                if (exp.Message.Contains("Guid should contain 32 digits with 4 dashes"))
                {
                    stepResult = Pipeline.LastResult;
                    return ReturnError("Parameter AgentId for PipelineStepRegisterAuthenticationAgent not in proper format of guid.", McoTranslation.Message.McoResultReason.InvalidInput);

                }

                if (exp.Message.Contains("String was not recognized as a valid Boolean"))
                {
                    stepResult = Pipeline.LastResult;
                    Log.Info("Values of parameters EnablePrePromptCheck and EnableSignoutNotification should be true or false");
                    return ReturnError("Parameters EnablePrePromptCheck and EnableSignoutNotification passed for PipelineStepRegisterAuthenticationAgent not in proper boolean format.", McoTranslation.Message.McoResultReason.InvalidInput);
                }

                // For example, AuthResponseTimeout "ten" ends here and fails the item with the
                // integer-format message.
                Log.Info("Exception occured while converting to integer in PipelineStepRegisterAuthenticationAgent");
                stepResult = Pipeline.LastResult;
                return ReturnError("AuthConnectionTimeout, AuthResponseTimeout, SignoutNotificationMaxRetries and SignoutNotificationRetryInterval accepts integer value", McoTranslation.Message.McoResultReason.InvalidInput);
            }
        }

        /// <summary>
        /// ReturnError method returns the error 
        /// </summary>
        /// <param name="message">error message to be logged</param>
        /// <param name="value">McoResultReason value to be set in PipelineStep</param>
        /// <returns></returns>
        protected bool ReturnError(string message, McoTranslation.Message.McoResultReason value)
        {
            // Records Failed with the given reason, logs the message at error level and adds it to
            // the result details; the false return lets callers write return ReturnError(...).
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = value;
            Log.Error(message);
            AddResultDetails(message);
            return false;
        }

        /// <summary>
        /// CheckDomain method check whether the domain value matches the valid regular expression pattern
        /// </summary>
        /// <param name="value">Value to be check for regular expression pattern match</param>
        /// <returns></returns>
        protected bool CheckDomain(object value)
        {
            // The pattern is tested first, but a null value returns false without recording
            // anything, which leaves the caller to drop the key.
            var validTypes = Regex.IsMatch((value == null) ? string.Empty : value.ToString(), "(([a-zA-Z]([a-zA-Z0-9\\-]{0,61}[a-zA-Z0-9])?\\.)*[a-zA-Z]([a-zA-Z0-9\\-]{0,61}[a-zA-Z0-9])?)");
            if (value == null)
            {
                return false;
            }
            else if (!validTypes)
            {
                // A format error is recorded in the response and the method returns false.
                return ReturnError(value.ToString() + "is not in proper format", McoTranslation.Message.McoResultReason.InvalidInput);
            }

            return true;
        }
    }
}
