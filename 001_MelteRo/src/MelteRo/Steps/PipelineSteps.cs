using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using MelteRo.Pipes;
using System.Net;
using System.Globalization;
using System.Diagnostics;
using MelteRo.Binding;
using McoTranslation.Message;
using System.Xml.Linq;
using MelteRo.Metadata;
using System.Xml;
using EapXmlRepository;
using System.Linq;
using EapNetworkLib;
using System.Reflection;
using System.Dynamic;
using System.Management;

namespace MelteRo.Steps
{
    /// <summary>
    /// Calls system call based on the input values and returns those in string format.
    /// </summary>
    internal sealed class PipelineStepGetSystemInfo : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            object sysInfoObject;
            Pipeline.Parameters.TryGetValue("sysInfoObject", out sysInfoObject);
            var sysInfoObjectStr = (string)sysInfoObject;

            object sysInfoProperty;
            Pipeline.Parameters.TryGetValue("sysInfoProperty", out sysInfoProperty);

            var sysInfoPropertyStr = (string)sysInfoProperty;

            // The property name is spliced into the WMI query text and reused to read the value,
            // so both parameters must be present strings. The query is only as valid as the names
            // they contain.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select " + sysInfoPropertyStr + " from " + sysInfoObjectStr))
            {
                // The query runs when Get is called, so a bad class or property name fails here,
                // inside the using block.
                ManagementObjectCollection information = searcher.Get();
                string currentDiskVolumeName = string.Empty;
                // Each returned object overwrites the previous value, so only the last instance is
                // returned. No instances leaves the empty string, and a property that is not a
                // string becomes null through the "as" cast.
                foreach (ManagementObject diskInfo in information)
                {
                    currentDiskVolumeName = diskInfo.GetPropertyValue(sysInfoPropertyStr) as string;
                }
                stepResult = currentDiskVolumeName;
            }

            return true;
        }
    }

    /// <summary>
    /// Performs creates a new GUID as a string
    /// </summary>
    internal sealed class PipelineStepCreateNewGuid : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Default "D" format: 36 lowercase characters with hyphens.
            stepResult = Guid.NewGuid().ToString();
            return true;
        }
    }

    /// <summary>
    /// Performs the specialized decoding of Dot1xPassword's response, in order
    /// to present accurate value rather than parsing default message.
    /// </summary>
    internal sealed class PipelineStepDot1xPassword : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            var result = Pipeline.LastResult.ToString();

            // The match is exact and case-sensitive against these five tokens; any other reply is
            // treated as not a real password state.
            if (result.Equals("NOT_SET") || result.Equals("SET") || result.Equals("PASSWORD_SET") || result.Equals("notSet") || result.Equals("Not Set"))
            {
                stepResult = result;
            }
            else
            {
                // Any reply outside the accepted tokens is mapped to this marker, and the step
                // still reports success.
                stepResult = "OIDNOTPRESENT";
            }
            return true;
        }
    }

    /// <summary>
    /// This is the same token check as PipelineStepDot1xPassword, but unknown replies become
    /// "WriteOnlyOid" instead.
    /// </summary>
    internal sealed class PipelineStepDot1xPasswordDI : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            var result = Pipeline.LastResult.ToString();

            if (result.Equals("NOT_SET") || result.Equals("SET") || result.Equals("PASSWORD_SET") || result.Equals("notSet") || result.Equals("Not Set"))
            {
                stepResult = result;
            }
            else
            {
                // The step succeeds even when the reply is unrecognised; only the output text
                // differs.
                stepResult = "WriteOnlyOid";
            }
            return true;
        }
    }

    /// <summary>
    /// Strips the EmailAlerts, DeviceInformation and EWS sections from a product-configuration XML
    /// document and returns the rest as text.
    /// </summary>
    internal sealed class PipelineStepDeviceAutosendTicketLedm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Starting from an empty document means a null input still produces a string result at
            // the end.
            XDocument doc = new XDocument();
            string strProductConfigDyn = Pipeline.LastResult.ToString();
            if (strProductConfigDyn != null)
            {
                try
                {
                    XmlDocument productConfigDoc = EapXmlRepository.EapXDocument.CreateXmlDocument(strProductConfigDyn);
                    using (XmlNodeReader reader = new XmlNodeReader(productConfigDoc))
                    {
                        doc = XDocument.Load(reader);
                    }

                    // The prefixes must match the document's namespace URIs exactly, or the
                    // lookups below return null and nothing is removed.
                    var nsMgr = new XmlNamespaceManager(productConfigDoc?.NameTable);
                    nsMgr.AddNamespace("ns1", "http://www.w3.org/1999/XSL/Transform");
                    nsMgr.AddNamespace("prdcfgdyn", "http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2007/11/05");
                    nsMgr.AddNamespace("prdcfgdyn2", "http://www.hp.com/schemas/imaging/con/ledm/productconfigdyn/2009/03/16");

                    // The namespaced lookups only decide whether to remove; the removal itself
                    // matches by local name.
                    XmlNode emailAlerts = productConfigDoc?.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn:EmailAlerts", nsMgr);
                    XmlNode deviceInformation = productConfigDoc?.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:DeviceInformation", nsMgr);
                    XmlNode EWS = productConfigDoc?.SelectSingleNode("/prdcfgdyn2:ProductConfigDyn/prdcfgdyn2:ProductSettings/prdcfgdyn:EWS", nsMgr);

                    if (emailAlerts != null)
                    {
                        // Removal matches by local name at any depth and in any namespace, so
                        // every element with this name goes, not just the one found above.
                        doc.Descendants().Where(c => c.Name.LocalName.Equals("EmailAlerts")).Remove();
                    }
                    if (deviceInformation != null)
                    {
                        doc.Descendants().Where(c => c.Name.LocalName.Equals("DeviceInformation")).Remove();
                    }

                    if (EWS != null)
                    {
                        doc.Descendants().Where(c => c.Name.LocalName.Equals("EWS")).Remove();
                    }

                }
                catch (Exception)
                {
                    // On any parse or processing failure the original text passes through
                    // unchanged, and the step still succeeds.
                    stepResult = strProductConfigDyn;
                    return true;
                }
            }
            // XDocument.ToString omits the XML declaration, so the output starts at the root
            // element.
            stepResult = doc!=null?doc.ToString():null;
            return true;
        }
    }

    /// <summary>
    /// Probes the configured "url" on the device and returns LastResult unchanged if it answers.
    /// </summary>
    internal sealed class PipelineStepCheckIsUrlExist : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // determine the device's address
            var destAddress = Pipeline.Access.Address;
            // With no "url" parameter, the probe goes to an empty path.
            var values = Pipeline.Parameters;
            string destUrl = string.Empty;

            try
            {
                if (values.ContainsKey("url"))
                {
                    destUrl = values["url"].ToString();
                }
                //test that url is exist
                var xmlResult = NetworkManager.GetRawData(Pipeline, destUrl).Content;
            }
            catch (EapNetworkException ex)
            {
                // Only a network failure whose message contains "BadRequest" becomes "not
                // supported". Other network errors fall through and the step still succeeds, while
                // other exception types propagate.
                if (ex.Message.Contains("BadRequest"))
                {
                    throw new EapItemNotSupportedException();
                }
            }

            // The probe's content is not used; the step passes the previous result through.
            stepResult = Pipeline.LastResult;
            return true;
        }
    }

    /// <summary>
    /// Returns the version of the executing assembly as string.
    /// </summary>
    internal sealed class PipelineStepGetDllEngineVersion : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            stepResult = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return true;
        }
    }

    /// <summary>
    /// Performs step that retrieves the XML data version from the EapXml object.
    /// </summary>
    internal sealed class PipelineStepGetXmlDataVersion : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Returns whatever EapXml reports, without conversion.
            stepResult = EapXml.XmlDataVersion;
            return true;
        }
    }

    /// <summary>
    /// Performs current time and returns it
    /// </summary>
    internal sealed class PipelineStepGetDateTime : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Local time converted to UTC, then the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss)
            // plus a literal Z. The "s" pattern itself carries no zone marker.
            DateTime currentTime = System.DateTime.Now;
            currentTime = currentTime.ToUniversalTime();
            stepResult = currentTime.ToString("s") + "Z";
            return true;
        }
    }

    /// <summary>
    /// This utility step is used to get the RTC device's time value.
    /// </summary>
    internal sealed class PipelineStepGetRTC : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {
            // Expects hex digit pairs: 0-1 year offset, 2-3 month, 4-5 day, 8-9 hour, 10-11
            // minute, 12-13 second. Characters 6-7 are skipped. For example, "0C" in the month
            // pair gives 12.
            string fullReturnValue = (string)Pipeline.LastResult;
            try
            {
                // Non-hex characters raise FormatException, which is not caught here, and a null
                // LastResult raises NullReferenceException.
                int year = int.Parse(fullReturnValue.Substring(0, 2), NumberStyles.HexNumber);
                year += 2000; // year is reported as year - 2000, need to add 2000 to get the actual year.
                int month = int.Parse(fullReturnValue.Substring(2, 2), NumberStyles.HexNumber);
                int day = int.Parse(fullReturnValue.Substring(4, 2), NumberStyles.HexNumber);
                int hour = int.Parse(fullReturnValue.Substring(8, 2), NumberStyles.HexNumber);
                int minute = int.Parse(fullReturnValue.Substring(10, 2), NumberStyles.HexNumber);
                int second = int.Parse(fullReturnValue.Substring(12, 2), NumberStyles.HexNumber);
                // The kind is Unspecified, so the next line treats the value as host local time
                // and shifts it by the host's offset.
                DateTime dateandTime = new DateTime(year, month, day, hour, minute, second, 0);

                // The shift uses the management host's time zone, not the device's.
                dateandTime = dateandTime.ToUniversalTime();
                stepResult = dateandTime.ToString("s") + "Z";

            }
            catch (ArgumentOutOfRangeException)
            {
                //There is no RTC battery installed in the device, return nothing.
                stepResult = null;
            }
            // Returns true even when the clock could not be decoded; callers see a null result,
            // not a failure.
            return true;
        }
    }

    /// <summary>
    /// Removes the specified number of characters from the left-hand side of the LastResult stepResult/LastResult.
    /// </summary>
    /// <remarks>Sample use: parse MFP web page data.</remarks>
    internal sealed class PipelineStepRemoveLeft : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the number of characters to remove
            object removeCountObject;
            Pipeline.Parameters.TryGetValue("removeCount", out removeCountObject);
            // A missing "removeCount" converts to 0, so nothing is removed. A value outside the
            // Int16 range throws OverflowException.
            var targetRemoveCount = Convert.ToInt16(removeCountObject, CultureInfo.InvariantCulture);

            // get the original string to work on
            var oldString = (string)Pipeline.LastResult;

            // get the new string by removing the specified number of characters from the left end
            string newString;

            // if source string is shorter than the target remove count
            if (oldString.Length < targetRemoveCount)
            {

                // if IgnoreExceptions is true, just return an empty string and pipeline condition true - does not check the error code.
                if (IgnoreExceptions)
                {

                    // A count larger than the string yields an empty string and forces the
                    // condition code true.
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} RemoveLeft ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber);

                    // return successful
                    return true;
                }

                // if IgnoreExceptions is false, return an error and set pipeline condition false - check the error code.
                resultCode = "ERROR_STRING_SHORTER_THAN_COUNT";
                // Without IgnoreExceptions, the error code becomes the step result and the
                // response reason is set to InvalidInput.
                var message = string.Format("String length is shorter than the number of characters to remove.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;

                stepResult = resultCode;

                // return failed
                return false;
            }

            // Example: "abcdef" with removeCount 2 gives "cdef". A count equal to the length gives
            // "", and a negative count throws from Remove.
            newString = newString = oldString.Remove(0, targetRemoveCount);
            Log.Debug(string.Format("  PipelineStep #{0} RemoveLeft: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, oldString, newString));

            // return the new string
            stepResult = newString;
            return true;
        }
    }

    /// <summary>
    /// Removes the specified number of characters from the right-hand side of the LastResult stepResult/LastResult.
    /// </summary>
    internal sealed class PipelineStepRemoveRight : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the number of characters to remove
            object removeCountObject;
            Pipeline.Parameters.TryGetValue("removeCount", out removeCountObject);
            // Same conversion rules as RemoveLeft: missing means 0, and a value outside the Int16
            // range throws.
            var targetRemoveCount = Convert.ToInt16(removeCountObject, CultureInfo.InvariantCulture);

            // get the original string to work on
            var oldString = (string)Pipeline.LastResult;

            // get the new string by removing the specified number of characters from the right end
            string newString;

            // if source string is shorter than the target remove count
            if (oldString.Length < targetRemoveCount)
            {

                // if IgnoreExceptions is true, just return an empty string and pipeline condition true - does not check the error code.
                if (IgnoreExceptions)
                {

                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    Log.DebugFormat("  PipelineStep #{0} RemoveRight ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber);

                    // return successful
                    return true;
                }

                // if IgnoreExceptions is false, return an error and set pipeline condition false - check the error code.
                resultCode = "ERROR_STRING_SHORTER_THAN_COUNT";
                var message = string.Format("String length is shorter than the number of characters to remove.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                stepResult = resultCode;

                // return failed
                return false;
            }

            // Example: "abcdef" with removeCount 2 gives "abcd". A count equal to the length gives
            // "".
            newString = oldString.Substring(0, oldString.Length - targetRemoveCount);
            Log.Debug(string.Format("  PipelineStep #{0} RemoveRight: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, oldString, newString));

            // return the new string
            stepResult = newString;
            return true;
        }
    }

    /// <summary>
    /// Inserts the specified number of characters to the left-hand side of the LastResult stepResult/LastResult.
    /// </summary>
    /// <remarks>Sample use: complete a Mac Address to include leading 0's to make 12 characters.</remarks>
    internal sealed class PipelineStepPadLeft : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the number of characters to add
            object padCountObject;
            Pipeline.Parameters.TryGetValue("padCount", out padCountObject);
            // A missing "padCount" gives 0, which leaves the string unchanged. A negative count
            // makes PadLeft throw.
            var targetPadCount = Convert.ToInt16(padCountObject, CultureInfo.InvariantCulture);

            // get the original string to work on
            var oldString = (string)Pipeline.LastResult;

            // get the new string by adding the specified number of characters to the left end
            // the character to use is the letter "X"
            var newString = oldString.PadLeft(oldString.Length + targetPadCount, 'X');

            // Example: "1A" with padCount 3 gives "XXX1A". The pad character is always 'X',
            // regardless of the sample use in the remarks.
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " PadLeft: " + oldString + " --> " + newString);

            // return the new string
            stepResult = newString;
            return true;
        }
    }

    /// <summary>
    /// Performs a toUpper() conversion on the LastResult stepResult/LastResult.
    /// </summary>
    internal sealed class PipelineStepToUpper : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // perform the uppercase conversion and display the results
            var inputString = (string)Pipeline.LastResult;
            // The invariant culture keeps the result independent of the host's regional settings.
            var outputString = inputString.ToUpperInvariant();
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " ToUpper: " + inputString + " --> " + outputString);

            // return the new string
            stepResult = outputString;
            return true;
        }
    }

    /// <summary>
    /// Performs a toLower() conversion on the stepResult.
    /// </summary>
    internal sealed class PipelineStepToLower : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // perform the lowercase conversion and display the results
            var inputString = (string)Pipeline.LastResult;
            // Invariant lowering keeps device values stable across host cultures.
            var outputString = inputString.ToLowerInvariant();
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " ToLower: " + inputString + " --> " + outputString);

            // return the new string
            stepResult = outputString;
            return true;
        }
    }

    /// <summary>
    /// Inserts the input string to the left-hand side of the LastResult stepResult/LastResult.
    /// </summary>
    /// <remarks>Sample use: construct a hex string for a database insert.</remarks>
    internal sealed class PipelineStepPrepend : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            string insertingString;
            // Every "$" is removed, not only the leading one, so "$a$b" looks up key "ab". An
            // operand without a leading "$" is used literally, including any inner "$".
            var insertOperand = Operand.Replace("$", string.Empty);
            if (Operand.StartsWith("$"))
            {
                object insertOperandObject;
                Pipeline.Parameters.TryGetValue(insertOperand, out insertOperandObject);
                // A missing or null parameter prepends nothing.
                insertingString = insertOperandObject?.ToString();
            }
            else
            {
                insertingString = Operand;
            }

            // get the original string to work on
            var originalString = Pipeline.LastResult.ToString();

            // get the new string by inserting the string at the left end
            var newString = insertingString + originalString;

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Prepend: " + Pipeline.LastResult + " + " + insertingString + " = " + newString);
            stepResult = newString;
            return true;
        }
    }

    /// <summary>
    /// Adds the input string to the right-hand side of the LastResult stepResult/LastResult.
    /// </summary>
    /// <remarks>Sample use: construct a custom SNMP OID to query.</remarks>
    internal sealed class PipelineStepAppend : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep Append operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            string appendingString;
            var appendOperand = Operand.Replace("$", string.Empty);
            if (Operand.StartsWith("$"))
            {
                object appendOperandObject;
                Pipeline.Parameters.TryGetValue(appendOperand, out appendOperandObject);
                // A missing parameter appends nothing.
                appendingString = appendOperandObject?.ToString();
            }
            else
            {
                appendingString = Operand;
            }

            // get the original string to work on
            var originalString = Pipeline.LastResult.ToString();

            // get the new string by adding the string to the right end
            var newString = originalString + appendingString;

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Append: " + Pipeline.LastResult + " + " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(appendingString) + " = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(newString));

            // return the new string
            stepResult = newString;
            return true;
        }
    }

    /// <summary>
    /// Replaces all occurences of a string in the LastResult stepResult/LastResult with a new string.
    /// </summary>
    internal sealed class PipelineStepReplace : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the old string
            object oldValueObject;
            Pipeline.Parameters.TryGetValue("oldValue", out oldValueObject);
            object newValueObject;
            // "oldValue" must exist and be a string. A missing value throws at StartsWith, and a
            // non-string throws at the cast.
            var oldString = (string)oldValueObject;

            // check if property
            if (oldString.StartsWith("$"))
            {
                object resolvedOldValueObject;
                var key = oldString.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedOldValueObject);
                // A "$" reference to a missing parameter gives an empty value, rejected below.
                oldString = resolvedOldValueObject != null ? resolvedOldValueObject.ToString() : string.Empty;
            }

            // The check runs after "$" resolution, because string.Replace throws on an empty
            // search value.
            if (oldString.Length == 0)
            {
                var message = string.Format("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Replace: input parameter 'oldValue' cannot be zero length.");
                Log.Error(message);
                AddResultDetails(message);

                stepResult = "ERROR_OLD_VALUE_EMPTY";
                return false;
            }

            Pipeline.Parameters.TryGetValue("newValue", out newValueObject);
            // "newValue" must also be present. An empty string is allowed and deletes every match.
            var newString = (string)newValueObject;

            // check if property
            if (newString.StartsWith("$"))
            {
                object resolvedNewValueObject;
                var key = newString.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedNewValueObject);
                newString = resolvedNewValueObject.ToString();
            }

            // get the original string to work on
            var originalString = (string)Pipeline.LastResult;

            // perform the replace
            var returnString = originalString.Replace(oldString, newString);
            // The replacement is ordinal and case-sensitive, and covers all occurrences. For
            // example, "a-b-c" with "-" → "" gives "abc".
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Replace: " + originalString + " --> " + returnString);
            stepResult = returnString;
            return true;
        }
    }

    /// <summary>
    /// Searches for the first occurence of a regex pattern in the LastResult stepResult/LastResult.
    /// </summary>
    internal sealed class PipelineStepRegex : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the regex pattern
            object patternObject;
            Pipeline.Parameters.TryGetValue("pattern", out patternObject);
            object groupNameObject;
            // "pattern" must be present as a string, or the next check throws.
            var pattern = (string)patternObject;

            // check if property
            if (pattern.StartsWith("$"))
            {
                object resolvedPatternObject;
                var key = pattern.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedPatternObject);
                pattern = resolvedPatternObject != null ? resolvedPatternObject.ToString() : string.Empty;
            }

            // The emptiness check follows "$" resolution, so a parameter that is missing or
            // resolves to "" is rejected too.
            if (pattern.Length == 0)
            {
                var message = string.Format("  PipelineStep #{0} Regex: input parameter 'pattern' cannot be zero length.", Pipeline.ExecuteNextOrderNumber);
                Log.Error(message);
                AddResultDetails(message);

                stepResult = "ERROR_REGEX_VALUE_EMPTY";
                return false;
            }

            // get the string to run the regex on against
            Pipeline.Parameters.TryGetValue("groupName", out groupNameObject);
            // "groupName" is optional; null or empty returns the whole match.
            var groupName = (string)groupNameObject;

            // check if property
            if (groupName != null && groupName.StartsWith("$"))
            {
                object resolvedGroupNameObject;
                var key = groupName.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedGroupNameObject);
                groupName = resolvedGroupNameObject.ToString();
            }

            // get the original string to work on
            var originalString = (string)Pipeline.LastResult;

            // run the regex
            var regexMatch = Regex.Match(originalString, pattern);

            // see if we found a match
            var returnString = string.Empty;
            // No match yields an empty string, and the step still succeeds.
            if (regexMatch.Success)
            {

                // a group name has been specified
                if (!string.IsNullOrEmpty(groupName))
                {
                    Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Regex: input parameter 'groupName' was specified.");
                    // "${name}" substitution returns that group's capture. A numeric name such as
                    // "1" selects a group by number.
                    returnString = regexMatch.Result(string.Format("${{{0}}}", groupName));
                }
                else
                {
                    returnString = regexMatch.Value;
                }
            }

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Regex: " + originalString + " --> " + returnString);
            stepResult = returnString;

            return true;
        }
    }
    /// <summary>
    /// Fails the request unless every list item matches the operand pattern.
    /// </summary>
    internal sealed class PipelineStepValidateListAgainstRegex : PipelineStep
    {
        private string stringPattern;
        protected override bool Execute(out object stepResult)
        {

            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;

                var message = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }

            // get the Operand symbol and lop off the leading character denoting this is a key for an OID specific translation
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep SetResult operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            stringPattern = Operand;
            List<string> compareToList = new List<string>();


            // For dictionary-valued items, the values are taken from the "PipelineInputValue"
            // parameter, not from LastResult.
            if (Pipeline.ConfigItemRequest.ConfigItem.Metadata.ValueContents == ValueContentsType.Dictionary)
            {
                MelteRo.Metadata.TypeConverter.StringDictionaryToTypedDictionary((string)Pipeline.Parameters["PipelineInputValue"], Binding.ValueTypeType.String).ToList().
                                ForEach(val => compareToList.Add(val.Value.ToString()));
            }
            else
            {
                // Otherwise LastResult is split on '|'. An empty LastResult gives one empty item,
                // which must also match.
                compareToList.AddRange(Pipeline.LastResult.ToString().Split('|'));
            }
            foreach (var item in compareToList)
            {
                // The match is unanchored, so the pattern needs ^ and $ to validate whole items.
                // For example, "\d" accepts "a1b".
                if (!Regex.Match(item, stringPattern).Success)
                {
                    // The first failing item stops the check, and the step returns false with
                    // reason InvalidInput.
                    stepResult = Pipeline.LastResult;
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    AddResultDetails(string.Format("Failed  in PipelineStepValidateListAgainstRegex.Invalid input format."));
                    return false;
                }
            }
            stepResult = Pipeline.LastResult;
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " SetResult = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));
            return true;
        }

    }
    internal sealed class PipelineStepSetResult : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Log.Debug("enter the PipelineStepSetResult");

            // get the Operand symbol and lop off the leading character denoting this is a key for an OID specific translation
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep SetResult operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // check if property
            if (Operand.StartsWith("$"))
            {
                object resolvedOperandObject;
                var key = Operand.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedOperandObject);

                // The resolved value overwrites Operand itself, so this step instance no longer
                // refers to the "$" key afterwards. A missing key throws NullReferenceException.
                Operand = resolvedOperandObject.ToString();
                Log.Debug(string.Format("set the result {0}", resolvedOperandObject));
            }
            // The result is always a string: either the literal operand or the parameter's
            // ToString.
            stepResult = Operand;
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " SetResult = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));
            return true;
        }
    }

    /// <summary>
    /// Stores the LastResult's value into a Pipeline Parameter
    /// </summary>
    internal sealed class PipelineStepSetParameter : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {


            // validate the input
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";

                var message = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // get the Operand symbol and lop off the leading character denoting this is a key for an OID specific translation
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";

                var message = string.Format("PipelineStep SetParameter operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // check if property
            if (Operand.StartsWith("$"))
            {
                object resolvedOperandObject;
                var key = Operand.Replace("$", string.Empty);
                Pipeline.Parameters.TryGetValue(key, out resolvedOperandObject);
                // The same overwrite of Operand happens here, and a missing referenced key throws.
                Operand = resolvedOperandObject.ToString();
            }

            string translation = Operand;

            // Remove before Add makes this an overwrite, since Add throws on a key that already
            // exists.
            Pipeline.Parameters.Remove(translation);
            Pipeline.Parameters.Add(translation, Pipeline.LastResult);

            // LastResult passes through unchanged, so this step can sit mid-chain.
            stepResult = Pipeline.LastResult;
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " SetParameter: " + translation + " = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));

            return true;
        }
    }

    /// <summary>
    /// Retrieves the Pipeline Parameter's value into Pipeline.LastResult
    /// </summary>
    internal sealed class PipelineStepGetParameter : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // get the Operand symbol which is the key in the translation dictionary
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep GetParameter operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // get the Operand value which is the value to return in the translation dictioary
            string translation = Operand;

            // write the response
            object parameterValue;
            // The condition code records whether the key exists. A missing key and a stored null
            // both yield "", and only the condition code tells them apart.
            Pipeline.ConditionCode = Pipeline.Parameters.TryGetValue(translation, out parameterValue);
            if (parameterValue == null)
            {
                parameterValue = string.Empty;
            }
            stepResult = parameterValue;

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " GetParameter: " + translation + " = " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));
            return true;
        }
    }


    /// <summary>
    /// Reports that the item is not supported by the device.
    /// </summary>
    internal sealed class PipelineStepReturnItemNotSupported : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // Also ends the step without assigning stepResult, which an out parameter would
            // otherwise require.
            throw new EapItemNotSupportedException(); // Must use exception here or else pipeline will go to next step...
        }
    }

    /// <summary>
    /// Aborts the read or write to/from a device.
    /// </summary>
    internal sealed class PipelineStepSetError : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // get the Operand symbol which is the key in the translation dictionary
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var message = string.Format("PipelineStep SetError operand is null.  An operand containing the error code to set must be provided.  Input Validation failed.");
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // get the result reason from the operand
            McoResultReason resultReason = McoResultReason.None;
            try
            {

                // special case -- the code to set is the last result
                if (Operand.Equals("ResultValue"))
                {
                    // Enum.Parse is case-sensitive on names. A numeric string parses even when no
                    // member has that value.
                    resultReason = (McoResultReason)Enum.Parse(typeof(McoResultReason), Pipeline.LastResult.ToString());
                }

                // normal case -- the error string is in the operand so use it
                else
                {
                    resultReason = (McoResultReason)Enum.Parse(typeof(McoResultReason), Operand);
                }

                // The reason is recorded on the pipeline before the step reports failure.
                Pipeline.ResultReason = resultReason;
            }

            // the operand or last result doesn't translate to a valid enum
            catch (ArgumentException)
            {
                // A null LastResult in the "ResultValue" case throws NullReferenceException, not
                // ArgumentException, so it is not caught here.
                stepResult = "ERROR_BAD_ERROR_TYPE";

                var message = string.Format("PipelineStep SetError Operand value must be a valid enum:McoResultReason value.  Input Validation failed. operand=" + Operand);
                Log.Error(message);
                AddResultDetails(message);

                return false;
            }

            // write the response
            stepResult = Pipeline.LastResult;
            var result = string.Format("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " SetError set configItemResponse.Reason to: " + resultReason.ToString());
            Log.Debug(result);

            // Returns false even on success, so the pipeline stops with the chosen reason.
            return false;
        }
    }

    /// <summary>
    /// Aborts the read or write to/from a device because the set and verify operations did not succeed.
    /// </summary>
    internal sealed class PipelineStepThrowSetVerifyFailed : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Log.DebugFormat("  PipelineStep #{0} ThrowSetVerifyFailed.", Pipeline.ExecuteNextOrderNumber);

            // The reason must be set before the throw, since the exception leaves the step
            // immediately.
            Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
            throw new EapSettingVerifyException("SetError SetVerifyFailed");
        }
    }

    /// <summary>
    /// Trims any white space around the stepResult/LastResult
    /// </summary>
    internal sealed class PipelineStepTrim : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // get the string to trim
            var inputString = (string)Pipeline.LastResult;

            //get rid of leading and trailing nulls
            inputString = inputString.Trim(new char[] { '\0' });

            //get rid of leading and trailing white space 
            var outputString = inputString.Trim();

            // Nulls are trimmed first because Trim() alone does not treat '\0' as white space.
            // Only leading and trailing characters are removed, and the log shows the null-trimmed
            // intermediate as input.
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Trim: " + inputString + " --> " + outputString);

            // return the new string
            stepResult = outputString;

            return true;
        }
    }

    /// <summary>
    /// Performs ASCII hex encoding of the stepResult/LastResult.
    /// </summary>
    internal sealed class PipelineStepEncodeHexString : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // validate the input
            if (!ValidateInput(typeof(string), out string resultCode))
            {
                stepResult = resultCode;
                return false;
            }

            // holding the bytes which represents True in SNMP_BER Format.
            byte[] snmpTrueByteArray = new byte[] { 0x01, 0x15 };

            // get the string
            var inputString = (string)Pipeline.LastResult;

            // convert the string to a byte array, and then convert it to a hex string
            byte[] stringBytes = System.Text.Encoding.ASCII.GetBytes(inputString);
            // A fixed two-byte prefix is prepended, then each ASCII byte as two uppercase hex
            // digits. For example, "AB" gives the prefix hex followed by "4142". Non-ASCII
            // characters encode as '?' (3F).
            var outputString = BitConverter.ToString(snmpTrueByteArray).Replace("-", "") + BitConverter.ToString(stringBytes).Replace("-", "");

            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " EncodeHexString: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(inputString) + " --> " + outputString);
            stepResult = outputString;

            return true;
        }
    }

    /// <summary>
    /// Outputs the management console's IP address for the device -- all it's local IP addresses, as we don't know what the device is routable to.
    /// </summary>
    internal sealed class PipelineStepGetHostIpAddress : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // get the local IP address
            var localIPAddresses = NetworkManager.Instance.GetLocalIPAddresses();
            // The first qualifying address in the returned order wins, so the order decides the
            // result.
            foreach (var ipAddress in localIPAddresses)
            {

                // return the first address that matches our AddressFamily and is one address -- not link local or multicast
                if (ipAddress.AddressFamily.Equals(Pipeline.Access.AddressFamily))
                {
                    // These filters only affect IPv6. For IPv4, the first address of the family is
                    // taken.
                    if (!ipAddress.IsIPv6LinkLocal && !ipAddress.IsIPv6SiteLocal && !ipAddress.IsIPv6Multicast)
                    {
                        stepResult = ipAddress.ToString();
                        Log.DebugFormat("  PipelineStep #{0} GetHostIpAddress: {1}", Pipeline.ExecuteNextOrderNumber, ipAddress);

                        // successful
                        return true;
                    }
                }
            }

            var message = string.Format("  PipelineStep #{0} GetHostIpAddress: Error - cannot determine host's IpAddress", Pipeline.ExecuteNextOrderNumber);
            // Failure is reported both through the return value and this text.
            stepResult = "Error - cannot determine host's IpAddress";
            Log.Error(message);
            AddResultDetails(message);

            // failed
            return false;
        }
    }

    /// <summary>
    /// Validates that the pipeline stepResult is a valid IP Address.
    /// </summary>
    internal sealed class PipelineStepValidateIpAddress : PipelineStep
    {

        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // determine validity of the input string as an IP address
            IPAddress ipAddress;
            // TryParse rejects a null input. The normalized form is returned, so spacing or
            // shortened notation in the input is not kept.
            if (IPAddress.TryParse((string)Pipeline.LastResult, out ipAddress))
            {
                Pipeline.ConditionCode = true;
                Log.DebugFormat("  PipelineStep #{0} ValidateIpAddress: IP address {1} is valid.", Pipeline.ExecuteNextOrderNumber, ipAddress);
                Log.Debug("  ValidateIpAddress set Pipeline.ConditionCode to: " + Pipeline.ConditionCode);

                // successful
                stepResult = ipAddress.ToString();
                return true;
            }

            // An invalid address still returns true. Callers must branch on ConditionCode, not on
            // the step's success.
            Pipeline.ConditionCode = false;
            Log.WarnFormat("  PipelineStep #{0} ValidateIpAddress: IP address {1} is invalid.  Setting PipelineConditionCode to {2}", Pipeline.ExecuteNextOrderNumber, Pipeline.LastResult, Pipeline.ConditionCode);

            // return error
            stepResult = "ERROR_INVALID_IP_ADDRESS";

            // successful
            return true;
        }
    }

    /// <summary>
    /// Output the string after removing null character.
    /// </summary>
    internal sealed class PipelineStepStripNull : PipelineStep
    {
        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of the pipeline step.</param>
        /// <returns>The pipeline step result success/fail code.</returns>
        protected override bool Execute(out object stepResult)
        {

            // get the original string to work on
            var oldString = (string)Pipeline.LastResult;

            // perform the replace
            var newString = oldString.Replace("\0", "");

            Log.Debug(string.Format("  PipelineStep #{0} StripNull: {1} --> {2}", Pipeline.ExecuteNextOrderNumber, oldString, newString));
            stepResult = newString;
            return true;
        }
    }
}
