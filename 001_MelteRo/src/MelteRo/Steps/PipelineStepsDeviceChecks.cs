/*
 * Small pipeline steps that validate, convert or write single device settings, each taking its
 * input from Pipeline.LastResult and handing its output on through stepResult. The write steps
 * push a bootloader password, over SNMP or through the XML-REST write-back cache, and report
 * "SET_Match" or "SET_NoMatch". The checking steps compare a value against what the device reports
 * or against fixed limits; some signal rejection by returning true with stepResult set to Operand.
 * The remaining steps reshape values for the device or read device values into the pipeline. Hard
 * failures return false after adding details to the step result, and several steps also set the
 * item's result reason.
 */
using EapXmlRepository;
using EapNetworkLib;
using MelteRo.Metadata;
using MelteRo.Pipes;
using MelteRo.Binding;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using IXVEVO.JamServices.Libraries.Wpp;
using System.Web;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    #region PipelineStepSetVerifyBootloaderSnmp

    internal class PipelineStepSetVerifyBootloaderSnmp : PipelineStep
    {
        private INetworkManagerSnmp snmpManager;

        internal INetworkManagerSnmp SnmpManager
        {
            // Falls back to the shared NetworkManager.Instance when nothing has been assigned. A
            // different INetworkManagerSnmp can be injected through the setter without changing
            // Execute.
            private get { return snmpManager ?? MelteRo.Pipes.NetworkManager.Instance; }
            set { snmpManager = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            // When the device is in SNMPv1 read-only mode and no SNMPv3 credentials exist, the
            // write is skipped and the item is marked Failed with SnmpReadOnlyMode.
            if (Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode && !Pipeline.Access.Credentials.HasSnmpV3Credentials)
            {
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.SnmpReadOnlyMode;
                stepResult = string.Format("  PipelineStep #{0} SetSnmp: Device in SNMP ReadOnly mode.  Write attempt skipped.", Pipeline.ExecuteNextOrderNumber);
                Log.WarnFormat(
                    "  PipelineStep #{0} SetSnmp: Device in SNMP ReadOnly mode.  Write attempt skipped.",
                    Pipeline.ExecuteNextOrderNumber);
                AddResultDetails((string)stepResult);
                return false;
            }

            string pwdValueToSet = Pipeline.LastResult.ToString();
            const string oid_SnmpAuthenticationType = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.1.69.0";
            string valueType = "HPProprietaryOctetString";
            string operandName = Operand;
            // Remove before Add replaces any earlier value under the Operand key with the password
            // being set.
            Pipeline.Parameters.Remove(operandName);
            Pipeline.Parameters.Add(operandName, Pipeline.LastResult);       // in case we came from a get command
            DeviceCredentials credentials = Pipeline.Access.Credentials;
            stepResult = credentials.BootLoaderPassword;
            string credential = Pipeline.LastResult.ToString();
            stepResult = credential + ":" + credential;
            try
            {
                // Writes the value as a proprietary octet string, then calls SnmpWriteBackCache
                // for the device address. stepResult becomes "SET_Match" only when both calls
                // return without an exception; the values assigned to it before that point are
                // overwritten.
                SnmpManager.SetSnmpValue(Pipeline, oid_SnmpAuthenticationType, valueType, pwdValueToSet, false, IgnoreExceptions);
                stepResult = pwdValueToSet;
                stepResult = credentials.BootLoaderPassword;
                DeviceAddress deviceAddress = new DeviceAddress();
                deviceAddress.HostAddress = Pipeline.Access.Address;
                SnmpManager.SnmpWriteBackCache(deviceAddress);
                stepResult = "SET_Match";
            }
            catch (EapSettingVerifyException)
            {
                // A verify mismatch is not a step failure. The step returns true with
                // "SET_NoMatch" for later steps to see.
                stepResult = "SET_NoMatch";
            }
            catch (EapSnmpOverHttpTimeoutException exception)
            {
                // Each failed setting carries its ConfigItemResponse in Cookie. Only SNMP settings
                // with a non-empty value are marked, here with NetworkTimeout.
                foreach (Setting setting in exception.SettingsErrorList)
                {
                    ConfigItemResponse r = (ConfigItemResponse)setting.Cookie;
                    if (setting is SnmpSetting && !setting.Value.Equals(string.Empty))
                    {
                        Log.Warn("SNMP Over HTTP timed out after 60s. Setting SNMP result reason to NetworkTimeout for item: " + r.ConfigItemId);
                        r.Result = McoResultCode.Failed;
                        r.ResultReason = McoResultReason.NetworkTimeout;
                    }
                }
                AddResultDetails(string.Format("PipelineStep {0}: SNMP Over HTTP timed out after 60s", Pipeline.ExecuteNextOrderNumber));
                return false;
            }
            catch (EapSnmpOverWppNotSupportedException exception)
            {
                foreach (Setting setting in exception.SettingsErrorList)
                {
                    ConfigItemResponse r = (ConfigItemResponse)setting.Cookie;
                    if (setting is SnmpSetting && !setting.Value.Equals(string.Empty))
                    {
                        Log.Warn("SNMP Over Wpp not supported. Setting SNMP result reason to McoNotSupported for item: " + r.ConfigItemId);
                        r.Result = McoResultCode.Failed;
                        r.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                    }
                }
                AddResultDetails(string.Format("PipelineStep {0}: SNMP Over Wpp not supported", Pipeline.ExecuteNextOrderNumber));
                return false;
            }
            catch (EapSnmpTimeoutException exception)
            {
                // An SNMP set timeout is reported as SnmpSetAuthorizationFailed. If no setting
                // qualifies, stepResult stays empty and the details line carries only the step
                // number.
                stepResult = string.Empty;
                foreach (Setting setting in exception.SettingsErrorList)
                {
                    ConfigItemResponse r = (ConfigItemResponse)setting.Cookie;
                    if (setting is SnmpSetting && !setting.Value.Equals(string.Empty))
                    {
                        Log.Warn("Converting Snmp Set Timeout to SnmpSetAuthorizationFailed for Item: " + r.ConfigItemId);
                        r.Result = McoResultCode.Failed;
                        r.ResultReason = McoResultReason.SnmpSetAuthorizationFailed;
                        stepResult = "SnmpSetAuthorizationFailed";
                    }
                }
                AddResultDetails(string.Format("PipelineStep {0}: {1}", Pipeline.ExecuteNextOrderNumber, stepResult));
                return false;
            }
            return true;
        }
    }

    #endregion PipelineStepSetVerifyBootloaderSnmp

    #region PipelineStepSetVerifyBootloaderJedi

    internal class PipelineStepSetVerifyBootloaderJedi : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            object returnHeaderDictionaryObject;
            bool returnHeaderDictionary = false;
            // The flag comes from an optional pipeline parameter. Boolean.TryParse accepts "true"
            // in any casing; anything else, or a missing parameter, leaves it false.
            Pipeline.Parameters.TryGetValue("returnHeaderDictionary", out returnHeaderDictionaryObject);
            if (returnHeaderDictionaryObject != null)
            {
                Boolean.TryParse(returnHeaderDictionaryObject.ToString(), out returnHeaderDictionary);
            }

            try
            {
                Log.DebugFormat(
                    "  PipelineStep #{0} WriteBackXmlRest address: {1}",
                    Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address);
                DeviceAddress address = new DeviceAddress();
                address.HostAddress = Pipeline.Access.Address;
                // A null response from XmlRestWriteBackCache ends the step successfully with an
                // empty result, without setting ConditionCode.
                XmlRestResponse response = NetworkManager.XmlRestWriteBackCache(address);
                if (response == null)
                {
                    stepResult = string.Empty;
                    return true;
                }

                if (!returnHeaderDictionary)
                {
                    _ = response.Result;
                }
                else if (response.ResponseHeaders != null)
                {
                    TypeConverter.TypedDictionaryToStringDictionary(response.ResponseHeaders,
                                                                    ValueTypeType.String);
                }



                object conditionCode;
                string key = Operand;
                // ConditionCode is true only when a pipeline parameter keyed by Operand exists.
                Pipeline.ConditionCode = Pipeline.Parameters.TryGetValue(key, out conditionCode);
                DeviceCredentials credentials = Pipeline.Access.Credentials;
                stepResult = credentials.BootLoaderPassword;
                stepResult = "SET_Match";
            }
            catch (EapSettingVerifyException)
            {
                stepResult = "SET_NoMatch";
            }
            return true;
        }
    }

    #endregion PipelineStepSetVerifyBootloaderJedi

    #region PipelineStepWifiDirectChannelNumberSupport

    internal class PipelineStepWifiDirectChannelNumberSupport : PipelineStep
    {
        /// <summary>
        /// Walked rather than read as a single value, so each instance under this OID becomes one
        /// entry of the supported-channel list.
        /// </summary>
        private const string oidForChannelNumber = "1.3.6.1.4.1.11.2.4.3.5.108.1.2";

        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            try
            {
                // Convert.ToInt32 with the invariant culture throws FormatException for
                // non-numeric text and InvalidCastException for values that cannot convert; both
                // are caught below. Converting and re-stringifying also normalises the input, so
                // "06" is compared as "6".
                int lastResult = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);
                List<string> supportedChannels = GetWalk(oidForChannelNumber);
                // When the device lists its channels, membership in that list decides. A null or
                // empty walk falls back to the fixed range 0..13, where 11 passes and 14 fails.
                if (supportedChannels != null && supportedChannels.Count > 0)
                {
                    if (!(supportedChannels.Contains(lastResult.ToString()))) // return true to get out of the current PipelineStep chain and move on to the next one.
                    {
                        stepResult = Operand;
                        Log.Debug("Input channel number is not valid since it is not present in the  channel list");
                        return true;
                    }
                }
                else
                {
                    if (lastResult < 0 || lastResult > 13) // return true to get out of the current PipelineStep chain and move on to the next one.
                    {
                        stepResult = Operand;
                        Log.Debug("Input channel number is not valid");
                        return true;
                    }
                }
            }
            catch (FormatException)
            {
                string errMessage = string.Format("PipelineStep {0} :Input is not in correct format.", Pipeline.ExecuteNextOrderNumber);
                Log.Error(errMessage);
                stepResult = Pipeline.LastResult;
                AddResultDetails(errMessage);
                return false;
            }
            catch (InvalidCastException)
            {
                string errMessage = string.Format("PipelineStep {0} :InvalidCastException was found.", Pipeline.ExecuteNextOrderNumber);
                Log.Error(errMessage);
                stepResult = Pipeline.LastResult;
                AddResultDetails(errMessage);
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the SNMP walk, is reported as the value
                // not being supported by the current device configuration.
                string errorMessage = string.Format("Current device configuration does not support this\u00A0value. {0}", (ex.InnerException != null) ? ex.InnerException.Message : ex.Message);
                Log.Debug(errorMessage);
                stepResult = Pipeline.LastResult;
                AddResultDetails(errorMessage);
                return false;
            }
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Builds a new SnmpManager and a single walk setting from the pipeline's credentials, SNMP
        /// timeout and retry limit. TotalAttempts is the retry limit plus one, so a limit of 2
        /// gives TotalAttempts 3.
        /// </summary>
        private List<string> GetWalk(string oid)
        {
            DeviceAddress device = new DeviceAddress { HostAddress = Pipeline.Access.Address };
            List<SnmpSetting> settingList = new List<SnmpSetting>();
            EapNetworkLib.SnmpManager manager = new EapNetworkLib.SnmpManager();
            SnmpSetting setting = new SnmpSetting
            {
                DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                Oid = oid,
                Oidtype = EapNetworkLib.SnmpOidType.Null,
                Timeout = Pipeline.Options.SnmpTimeout,
                TotalAttempts = Pipeline.Options.RetryLimit + 1
            };
            settingList.Add(setting);
            setting.GetOperation = EapNetworkLib.SnmpGetOperationType.SnmpWalk;
            return manager.GetValues(device, settingList);
        }
    }

    #endregion PipelineStepWifiDirectChannelNumberSupport

    #region PipelineStepCheckPasswordContainsUserName
    internal class PipelineStepCheckPasswordContainsUserName : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object complexityValue;
            // Read with ?. so that a null LastResult reaches the null check below instead of
            // throwing. An empty user name is replaced by "config".
            string userName = Pipeline.LastResult?.ToString();
            if (userName == string.Empty)
            {
                userName = "config";
            }
            object passwordValue;
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            // "Complexity" is the flag stored by PipelineStepPasswordComplexityCheck; the password
            // is the value stored under the Operand key.
            Pipeline.Parameters.TryGetValue("Complexity", out complexityValue);
            Pipeline.Parameters.TryGetValue(Operand, out passwordValue);
            Log.Debug("ComplexityNodevalue: " + complexityValue);
            // The check applies only when the flag is present and is not "false", "False" or "0".
            // The match ignores case, so user "config" rejects the password "MyConfig9!".
            if (!string.IsNullOrEmpty((string)complexityValue) && complexityValue.ToString() != "false"
                    && complexityValue.ToString() != "False" && complexityValue.ToString() != "0")
            {
                if (passwordValue.ToString().ToLower().Contains(userName.ToLower()))
                {
                    stepResult = Operand;
                    return true;
                }
            }
            // When the check does not apply or passes, the result is the password itself, not the
            // user name that came in.
            stepResult = passwordValue?.ToString();
            return true;
        }
    }
    #endregion PipelineStepCheckPasswordContainsUserName

    #region PipelineStepSetRTC
    internal class PipelineStepSetRTC : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string dateTime = (string)Pipeline.LastResult;
            try
            {
                // DateTime.Parse uses the current thread culture. A null or unparsable string ends
                // in the catch below with a null result.
                DateTime temp = DateTime.Parse(dateTime);

                // Each field is written as two hex digits of its numeric value, in the order year
                // of century, month, day, weekday, hour, minute, second. A value of 23 becomes
                // "17" and 5 becomes "05", giving a 14-character string.
                string value = (temp.Year % 100).ToString("X2");
                value += (temp.Month).ToString("X2");
                value += (temp.Day).ToString("X2");
                // DayOfWeek counts Sunday as 0, so adding 1 yields 1 for Sunday through 7 for
                // Saturday.
                value += ((int)temp.DayOfWeek + 1).ToString("X2");
                value += (temp.Hour).ToString("X2");
                value += (temp.Minute).ToString("X2");
                value += (temp.Second).ToString("X2");
                stepResult = value;
            }
            catch (Exception ex)
            {
                stepResult = null;
                AddResultDetails(string.Format("PipelineStep {0} : {1}",
                    Pipeline.ExecuteNextOrderNumber,
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }
            return true;
        }
    }
    #endregion PipelineStepSetRTC
    #region PipelineStepValueSupportedByDeviceCheck

    internal class PipelineStepValueSupportedByDeviceCheck : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object valueToBeSet;
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            try
            {
                // LastResult is a pipe-separated list of supported values, such as
                // "AES128|AES256". The result is the ValueToBeSet parameter itself when it equals
                // one entry, ignoring case; otherwise it is "valueNotSupportedByDevice", and the
                // step still returns true.
                string[] encryptAlgorithms = Pipeline.LastResult.ToString().Split('|');
                stepResult = "valueNotSupportedByDevice";
                // A missing ValueToBeSet leaves valueToBeSet null, so the comparison throws and
                // the catch below ends the step with false.
                Pipeline.Parameters.TryGetValue("ValueToBeSet", out valueToBeSet);
                if (encryptAlgorithms.Any(str => valueToBeSet.ToString().Equals(str, StringComparison.OrdinalIgnoreCase)))
                { stepResult = valueToBeSet; }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("Exception During extracting values from Pipeline.LastResult or from ValueToBeSet {0}", (ex.InnerException != null) ? ex.InnerException.Message : ex.Message);
                stepResult = Pipeline.LastResult;
                Log.Debug(errorMessage);
                AddResultDetails(errorMessage);
                return false; // return false because we stopped the entire PipelineStep chain.
            }
            return true;
        }

    }

    #endregion PipelineStepValueSupportedByDeviceCheck


#region PipelineStepEnableEraseData

    /// <summary>
    /// Replaces LastResult with the device's erase-data flag, so the incoming value is used only
    /// for the null check.
    /// </summary>
    internal class PipelineStepEnableEraseData : PipelineStep
    {


        protected override bool Execute(out object stepResult)
         {
            string eraseDataEnableString;
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            try
            {
                // The integer readings 0 and 1 become "False" and "True"; any other reading is
                // passed on unchanged.
                eraseDataEnableString = NetworkManager.GetSnmpValue(Pipeline, "1.3.6.1.4.1.11.2.4.3.20.76.0", "Integer");

                if(eraseDataEnableString.Equals("0"))
                {
                    eraseDataEnableString = "False";
                }
                else if(eraseDataEnableString.Equals("1"))
                {
                    eraseDataEnableString = "True";
                }

                Pipeline.LastResult = eraseDataEnableString;
            }
            catch (Exception e)
            {
                // Only a missing-OID answer, meaning NoSuchName or NoSuchInstance in the exception
                // or its inner exception, becomes EapItemNotSupportedException. Any other
                // exception is swallowed, and the step returns LastResult as it was.
                if ((e.InnerException != null && (e.InnerException.Message.Contains("NoSuchName") || e.InnerException.Message.Contains("NoSuchInstance")))
                    || (e.Message.Contains("NoSuchName") || e.Message.Contains("NoSuchInstance")))
                {
                    stepResult = String.Empty;
                    throw new EapItemNotSupportedException();
                }
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
#endregion PipelineStepEnableEraseData


#region PipelineStepMaxAttachmentSize

    internal class PipelineStepMaxAttachmentSize : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string maxAttachmentSize = Pipeline.LastResult.ToString();
            
            // Digit-only values of 10000 or more are divided by 1024 with integer division, so
            // 15360 becomes 15 and 20480 becomes 20; smaller values are kept as given.
            if (maxAttachmentSize.All(char.IsDigit) && Convert.ToInt32(maxAttachmentSize) >= 10000)
            {
                maxAttachmentSize = (Convert.ToInt32(Pipeline.LastResult) / 1024).ToString();
            }
            
            // Only 0, 10, 15 and 20 are accepted. Examples that fail are 9999, which is not
            // divided, and 12000, which becomes 11.
            if(maxAttachmentSize == "0" || maxAttachmentSize == "10" || maxAttachmentSize =="15" || maxAttachmentSize == "20")
            {
                stepResult = maxAttachmentSize;
            }
            else
            {
                // Sets the item's result reason directly, as well as returning the reason name as
                // the step result.
                stepResult = McoResultReason.ValueNotSupported.ToString();
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotSupported;
                AddResultDetails(string.Format("ValueNotSupported in PipelineStep {0}", Pipeline.ExecuteNextOrderNumber));
                return false;
            }

            return true;
        }
    }

#endregion PipelineStepMaxAttachmentSize

    #region PipelineStepGetResourceURIStep

    /// <summary>
    /// LastResult holds one or more resource URIs separated by '|'. Each is fetched with the
    /// pipeline's admin password, and the values are joined with '|' in the same order, so "a|b"
    /// yields "valueA|valueB".
    /// </summary>
    internal class PipelineStepGetResourceURIStep : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            string resourceURIValue = string.Empty;

            string ipAddr = Pipeline.Access.Address;
            string passwd = Pipeline.Access.Credentials.AdminPassword;
            try
            {
                List<string> resultList = xmlGet(ipAddr, passwd, Pipeline.LastResult.ToString(), (string)"/");
                resourceURIValue = String.Join("|", resultList.ToArray());
                
            }
            catch (Exception e)
            {
                Log.Error("No values in PipelineStepGetResourceURIStep: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                AddResultDetails((e.InnerException != null) ? e.InnerException.Message : e.Message);
                // Any failure on any URI fails the whole step. Both the pipeline result and its
                // reason are set, and the reason itself is returned as stepResult.
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                stepResult = Pipeline.ResultReason;
                return false;
            }
            stepResult = resourceURIValue;
            return true;
        }

        /// <summary>
        /// Issues one GetSettingValue per URL, with path "/" and the fixed user name "admin", and
        /// collects the values in input order. A null value is added as is and becomes an empty
        /// segment after String.Join.
        /// </summary>
        public List<string> xmlGet(string device, string creds, string url, string path)
        {

            DeviceAddress addr = new DeviceAddress
            {
                HostAddress = device,
            };

            DeviceCredentials cred = new DeviceCredentials { AdminPassword = creds };

            XmlRestManager xrManager = new XmlRestManager();

            List<string> sensMsgs = new List<string>();

            string[] URLs = url.Split('|');

            string user = "admin";
            foreach (string u in URLs)
            {
                XmlRestSetting OXmlREST = new XmlRestSetting(u, path);

                OXmlREST.DeviceCredentials.AdminUserName = user;
                OXmlREST.DeviceCredentials.AdminPassword = creds;
                string sValue = xrManager.GetSettingValue(addr, OXmlREST);
                sensMsgs.Add(sValue);
            }

            return sensMsgs;

        }
    }

    #endregion PipelineStepGetResourceURIStep
}
