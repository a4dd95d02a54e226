/*
 * Validates and trims the inputs of accessory registration and unregistration items before later
 * steps use them. Execute dispatches on Operand to one of two helpers. Each helper reads named
 * values from Pipeline.Parameters and fails the item with InvalidInput when a required value is
 * missing or out of range. Otherwise it drops the names of absent optional values from the
 * "|"-separated "dictionaryKeyNames" parameter through RemoveValueFromDictionary. That parameter
 * is the state shared with later steps, and PipelineStepRegisterAuthenticationAgent inherits from
 * this class to reuse the removal helper.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Sets the owned accessory
    /// </summary>
    class PipelineStepOwnedAccessory : PipelineStep 
    {
        #region fields
        /// <summary>
        /// Pipeline constant for pipelineStepSetOwnedAccessory
        /// </summary>
        internal const string RegisterOwnedAccessory = "RegisterOwnedAccessory";
        /// <summary>
        /// Pipeline constant for PipelineStepUnregisterAccessory
        /// </summary>
        internal const string UnregisterAccessory = "UnregisterAccessory";
        #endregion

        /// <see cref="PipelineStep.Execute"/>
        protected override bool Execute(out object stepResult)
        {
            // An Operand matching neither constant leaves returnValue false, so the step fails
            // without touching the parameters.
            bool returnValue = false;
            switch (Operand)
            {
                case RegisterOwnedAccessory:
                    returnValue = SetRegisterOwnedAccessory(out stepResult);
                    break;
                case UnregisterAccessory:
                    returnValue = SetUnregisterAccessory(out stepResult);
                    break;
            }

            // Whatever the helper placed in stepResult, including a validation message, is
            // replaced here, so on every normal return callers see the previous step's result;
            // only the return value and ConfigItemResponse carry the outcome.
            stepResult = Pipeline.LastResult;

            return returnValue;
        }

        /// <summary>
        /// Method to set Register Owned Accessory step
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns>bool value</returns>
        public bool SetRegisterOwnedAccessory(out object stepResult)
        {
            try
            {
                object dictionaryKeyNames;
                Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out dictionaryKeyNames);
                // The key list is split once and then shrunk by each removal below; for example,
                // "VendorId|ProductId|SerialNumber" becomes three entries.
                List<string> keyNames = (dictionaryKeyNames as string).Split('|').ToList();

                string keyValue = string.Empty;

                Pipeline.Parameters.TryGetValue("VendorId", out object vendorId);

                Pipeline.Parameters.TryGetValue("ProductId", out object productId);

                Pipeline.Parameters.TryGetValue("SerialNumber", out object serialNumber);

                Pipeline.Parameters.TryGetValue("ServerContextId", out object serverContextId);

                Pipeline.Parameters.TryGetValue("Uri", out object uri);
                
                Pipeline.Parameters.TryGetValue("Binding", out object authBinding);
                
                Pipeline.Parameters.TryGetValue("ConnectionTimeout", out object connectionTimeout);

                Pipeline.Parameters.TryGetValue("ResponseTimeout", out object responseTimeout);

                Pipeline.Parameters.TryGetValue("UserName", out object userName);

                Pipeline.Parameters.TryGetValue("Password", out object password);
               
                Pipeline.Parameters.TryGetValue("Domain", out object domain);
                if (authBinding == null)
                {
                    authBinding = "Soap12";
                }

                var parameters = new Dictionary<string, object>()
                {
                    { "VendorId", vendorId },
                    { "ProductId", productId },
                    { "Uri", uri },
                    { "ConnectionTimeout", connectionTimeout },
                    { "ResponseTimeout", responseTimeout },
                    { "UserName", userName },
                    { "Password", password }
                };

                // Only these seven values are checked as required; a non-empty result names the
                // absent ones and ends the step with Failed and InvalidInput.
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

                // Both timeouts must convert to integers; a non-numeric string throws
                // FormatException, which is handled below as a conversion failure.
                int connectionTime = Convert.ToInt32(connectionTimeout);
                int responseTime = Convert.ToInt32(responseTimeout);
                // The range is inclusive for each value: 1 and 300 pass, while 0 or 301 fails the
                // item.
                if (connectionTime < 1 || connectionTime > 300 || responseTime < 1 || responseTime > 300)
                {
                    stepResult = "ConnectionTimeout and responseTimeout should be within the range 1-300";
                    Log.Error("ConnectionTimeout and responseTimeout should be within the range 1-300. Exiting operation");
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString()); 
                    return false;
                }

                // The password value is not written to the log; it appears as "***" when supplied
                // and as empty otherwise.
                Log.Debug($"Parameters passed for method SetRegisterOwnedAccessory, VendorId:{vendorId};" +
                $" ProductId:{productId}; SerialNumber:{serialNumber}; ServerContextId {serverContextId}; " +
                $"Uri: {uri}; ConnectionTimeout:{connectionTimeout}; ResponseTimeout: {responseTimeout};" +
                $" UserName:{userName}; Password:{(password == null ? string.Empty : "***")}; Domain: {domain}");

                bool domainCheck = Regex.IsMatch(domain == null ? string.Empty : domain.ToString(), "(([a-zA-Z]([a-zA-Z0-9\\-]{0,61}[a-zA-Z0-9])?\\.)*[a-zA-Z]([a-zA-Z0-9\\-]{0,61}[a-zA-Z0-9])?)");

                // Absent optional values are removed from the key list so that it names only
                // supplied values; SerialNumber and ServerContextId get no other check.
                if (serialNumber == null)
                {
                    RemoveValueFromDictionary(keyNames, "SerialNumber", keyValue);
                }

                if (serverContextId == null)
                {
                    RemoveValueFromDictionary(keyNames, "ServerContextId", keyValue);
                }

                // An absent Domain is dropped from the key list, while a supplied one must match
                // the host-name pattern or the item fails.
                if (domain == null)
                {
                    RemoveValueFromDictionary(keyNames, "Domain", keyValue);
                }
                else if (!domainCheck)
                {
                    stepResult = "DomainName is not in proper format";
                    Log.Error("DomainName is not in proper format, it should be null or matches the regular expression");
                    Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    AddResultDetails(stepResult.ToString());
                    return false;
                }

                if (userName == null && password == null)
                {
                    RemoveValueFromDictionary(keyNames, "UserName", keyValue);
                    RemoveValueFromDictionary(keyNames, "Password", keyValue);
                }

                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (FormatException)
            {
                // Reached from the timeout conversions; unlike the other failures, this path adds
                // a detail but does not set ConfigItemResponse.Result.
                Log.Info("Exception occured while converting to integer");
                AddResultDetails("Exception in SetRegisterOwnedAccessory while converting object to int");
                stepResult = Pipeline.LastResult;
                return false;
            }
            catch (Exception err)
            {
                // Any other exception, such as an OverflowException from a timeout too large for
                // an int, is logged, added to the details and rethrown to the pipeline.
                Log.Info(err.Message);
                AddResultDetails(err.Message);
                throw err;
            }
        }

        /// <summary>
        /// RemoveValueFromDictionary method removes the key name passed from keyNames.
        /// It builds the keyValue string and updates the Pipeline dictionaryKeyNames parameters
        /// with the new values
        /// </summary>
        /// <param name="keyNames">List of key names</param>
        /// <param name="valueToRemove">Value to be removed from keyName list</param>
        /// <param name="keyValue">String to build keyValue</param>
        public void RemoveValueFromDictionary(List<string> keyNames, string valueToRemove, string keyValue)
        {
            // List.Remove drops only the first matching name and has no effect when the name is
            // absent.
            keyNames.Remove(valueToRemove);
            // The parameter is rebuilt from the whole list on each call; removing SerialNumber
            // from "VendorId|ProductId|SerialNumber" stores "VendorId|ProductId".
            keyValue = String.Join("|", keyNames);
            Pipeline.Parameters["dictionaryKeyNames"] = keyValue;
        }

        /// <summary>
        /// SetUnregisterAccessory
        /// </summary>
        /// <param name="stepResult">stepResult</param>
        /// <returns>bool value</returns>
        public bool SetUnregisterAccessory(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("dictionaryKeyNames", out object dictionaryKeyNames);
            // The key list is split as in the register path; unregistration requires only VendorId
            // and ProductId.
            List<string> keyNames = (dictionaryKeyNames as string).Split('|').ToList();
            string keyValue = string.Empty;

            Pipeline.Parameters.TryGetValue("VendorId", out object vendorId);

            Pipeline.Parameters.TryGetValue("ProductId", out object productId);

            Pipeline.Parameters.TryGetValue("SerialNumber", out object serialNumber);
            
            var parameters = new Dictionary<string, object>()
                {
                    { "VendorId", vendorId },
                    { "ProductId", productId }
                };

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

            Log.Debug($"Parameters passed for method SetRegisterOwnedAccessory, VendorId:{vendorId};" +
                $" ProductId:{productId}; SerialNumber:{serialNumber};");

            // Without a serial number, the SerialNumber key is dropped from the shared list.
            if (serialNumber == null)
            {
                RemoveValueFromDictionary(keyNames, "SerialNumber", keyValue);
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
