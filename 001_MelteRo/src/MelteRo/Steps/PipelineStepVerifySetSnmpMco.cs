/*
 * Checks SNMP set results for the current group. Execute reads the request items and the group
 * name from pipeline parameters. It keeps the items that have no identifier, or whose identifier's
 * ticket equals the group name. When the previous result is a List<SnmpSetting>, each item is
 * compared with the setting that has the same OID; otherwise every item is marked as a device
 * error unless it carries SkipSetVerification. The step always returns true with the filtered
 * items as its result, and each item's outcome is written into its response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// Verify SetSnmpMco Pipeline Step.
    /// </summary>
    internal class PipelineStepVerifySetSnmpMco : PipelineStep
    {
        #region fields
        /// <summary>
        /// Matches values made up only of letters, digits, whitespace and the listed punctuation; a
        /// value that fails this match has its first two characters removed during verification.
        /// </summary>
        private readonly Regex specialCharacterValidatorforSnmpSettingValue = new Regex(@"^[a-zA-Z0-9\s!@#$%^&*()_+>;.,-]+$");
        #endregion

        /// <summary>
        /// Executes the pipeline step.
        /// </summary>
        /// <param name="stepResult">The result of step execution.</param>
        /// <returns>True if the pipeline step execution was successful; false if the pipeline step failed.</returns>
        protected override bool Execute(out object stepResult)
        {
            object plObject;
            Pipeline.Parameters.TryGetValue("McoItems", out plObject);
            // If the items parameter is missing, an empty list is used, so nothing is verified.
            var mcoItems = (List<ConfigItemRequest>)plObject ?? new List<ConfigItemRequest>();

            object groupName = null;
            object listOfGroups;
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out listOfGroups);
            var groupKey = (string)listOfGroups;
            // Without a group key, groupName stays null. Only items whose identifier is null, or
            // whose ticket is null, then pass the filter.
            if (!string.IsNullOrEmpty(groupKey))
            {
                Pipeline.Parameters.TryGetValue(groupKey, out groupName);
            }

            // The filter is lazy: it runs each time the query is enumerated, including by whatever
            // consumes the step result.
            var filteredMcoItems = mcoItems.Where(cir =>
            {
                object md;
                cir.ConfigItem.Parameters.TryGetValue("McoMetadata", out md);
                // Metadata of another type, or no metadata, yields a null identifier, and such
                // items are kept.
                var identifier = (md as McoMetadata)?.Identifier;
                return identifier == null || identifier.Ticket == (string) groupName;
            });

            if (Pipeline.LastResult is List<SnmpSetting>)
            {
                SetMcoItemsValueAndResponseResult(filteredMcoItems);
            }
            else
            {
                SetMcoItemsResponseResultToFailed(filteredMcoItems);
            }

            // The step result is the lazy query, not a materialized list.
            stepResult = filteredMcoItems;
            PipelineStep.Log.DebugFormat("  PipelineStep #{0} VerifySetSnmpMco complete. ", Pipeline.ExecuteNextOrderNumber);
            return true;
        }

        private static bool IsSkipSetVerification(IEnumerable<McoAttribute> attributes)
        {
            return attributes != null && attributes.Contains(McoAttribute.SkipSetVerification);
        }

        /// <summary>
        /// Set response value of mco items as per the operator value.
        /// </summary>
        /// <param name="mcoItems">The mco items whose response value to set.</param>
        private void SetMcoItemsValueAndResponseResult(IEnumerable<ConfigItemRequest> mcoItems)
        {
            // The type check in Execute makes this cast succeed; the fallback to an empty list
            // only applies when LastResult is null.
            var snmpSettings = ((List<SnmpSetting>) Pipeline.LastResult) ?? new List<SnmpSetting>();
            foreach (var item in mcoItems)
            {     
                object oMetadata;
                // An item with no metadata entry fails with InvalidInput and gets no device
                // response.
                if (!item.ConfigItem.Parameters.TryGetValue("McoMetadata", out oMetadata))
                {                    
                    var resultDetails = String.Format(
                    "    VerifySetSnmpMco.SetMcoItemsValueAndResponseResult parameters did not contain the required metadata object.");
                    PipelineStep.Log.Error(resultDetails);
                    AddResultDetails(resultDetails);

                    item.Response.Result = McoResultCode.Failed;
                    item.Response.ResultReason = McoResultReason.InvalidInput;
                    continue;
                }
                
                var metadata = (McoMetadata)oMetadata;
                // Reached when the metadata entry exists but holds null.
                if (metadata == null)
                {
                    var resultDetails = String.Format(
                    "    VerifySetSnmpMco.SetMcoItemsValueAndResponseResult metadata parameter value could not be cast to the required metadata object.");
                    PipelineStep.Log.Error(resultDetails);
                    AddResultDetails(resultDetails);

                    item.Response.Result = McoResultCode.Failed;
                    item.Response.ResultReason = McoResultReason.InvalidInput;
                    continue;
                }
                // Takes the first setting with the item's OID; a null identifier gives a null OID.
                var oid = metadata.Identifier?.Id;
                var snmpSetting = snmpSettings.FirstOrDefault(o => o.Oid == oid);
                IPAddress ipaddress;
                // TryParse returns false for a null string, so a missing setting counts as not an
                // IP address.
                bool isIpAddress = IPAddress.TryParse(snmpSetting?.Value?.ToString(), out ipaddress);
                // Removes the first two characters from non-empty, non-IP values longer than two
                // that contain a character outside the regex set. For example, "ab|cd" contains
                // '|' and becomes "|cd". An empty value is kept as it is.
                if (!string.IsNullOrEmpty(snmpSetting?.Value) //dont remove if empty string returned in response
                    && snmpSetting.Value.Length > 2
                    && !isIpAddress
                    && !specialCharacterValidatorforSnmpSettingValue.IsMatch(snmpSetting.Value))
                {
                    snmpSetting.Value = snmpSetting.Value.Remove(0, 2);
                }

                object mcoAttributesObj;
                item.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributesObj);
                bool isSkipSetVerification = IsSkipSetVerification((List<McoAttribute>)mcoAttributesObj);

                object isSecuredObject = null;
                metadata.Capabilities?.TryGetValue("IsSecuredValue", out isSecuredObject);
                // The capability is parsed from its string form, so any value other than a boolean
                // string throws.
                var isSecured = isSecuredObject != null && bool.Parse(isSecuredObject.ToString());

                object capAccess = null;
                metadata.Capabilities?.TryGetValue("Access", out capAccess);

                // Write-only items succeed with an empty value and are never compared.
                if (capAccess != null && (string)capAccess == "WriteOnly")
                {
                    item.Response.Value = string.Empty;
                    item.Response.Result = McoResultCode.Success;
                    item.Response.ResultReason = McoResultReason.None;
                }
                else if (snmpSetting == null || snmpSetting.Value == "NoSuchInstanceException" ||
                    snmpSetting.Value == "McoNotSupported" || snmpSetting.Value == "NoSuchObjectException")
                {
                    PipelineStep.Log.DebugFormat(
                        "  PipelineStep VerifySetSnmpMco - Mco item {0} not found in varbind result list {1}.",
                        item.ConfigItem.ConfigItemId, Operand);

                    item.Response.Result = McoResultCode.McoNotSupported;
                    item.Response.ResultReason = McoResultReason.NotSupportedByFirmware;
                }
                else if ((item.Value != null && item.Value.ToString() == snmpSetting.Value) || isSecured || isSkipSetVerification)
                {
                    PipelineStep.Log.DebugFormat(
                        "  PipelineStepVerifySetSnmpMco - Set verification succeeded.  Mco item {0}={1}.",
                        item.ConfigItem.ConfigItemId, snmpSetting.Value);

                    item.Response.Value = (string)snmpSetting.Value;
                    item.Response.Result = McoResultCode.Success;
                    item.Response.ResultReason = McoResultReason.None;
                }
                else
                {
                    // Failure details are logged and also added to the step's result details.
                    var resultDetails = String.Format("  PipelineStepVerifySetSnmpMco - Set verification failed. Mco item {0}={1}.", item.ConfigItem.ConfigItemId, item.Value);
                    PipelineStep.Log.Debug(resultDetails);
                    AddResultDetails(resultDetails);

                    item.Response.Result = McoResultCode.Failed;
                    item.Response.ResultReason = McoResultReason.SetVerifyFailed;
                }
                // Every item that has metadata gets the device response, whatever its outcome.
                item.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }

        /// <summary>
        /// Set mco items response value as failed.
        /// </summary>
        /// <param name="mcoItems">The mco items whose response value to set.</param>
        private void SetMcoItemsResponseResultToFailed(IEnumerable<ConfigItemRequest> mcoItems)
        {
            // Used when the previous result is not a setting list, so no value can be compared.
            foreach (var item in mcoItems)
            {
                object mcoMetadataObj;
                item.ConfigItem.Parameters.TryGetValue("McoMetadata", out mcoMetadataObj);

                object mcoAttributesObj;
                item.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributesObj);

                // Skip verification succeeded regardless of the device response because reply is expected to be different 
                // from requested according to command acceptance
                if (IsSkipSetVerification(((List<McoAttribute>)mcoAttributesObj)))
                {
                    PipelineStep.Log.DebugFormat(
                            "  PipelineStepVerifySetSnmpMco - Skip set verification succeeded.  Mco item {0}.",
                            item.ConfigItem.ConfigItemId);

                    item.Response.Result = McoResultCode.Success;
                    item.Response.ResultReason = McoResultReason.None;
                    item.Response.DeviceResponse = Pipeline.DeviceResponse;
                    continue;
                }                

                // Every item that is not skipped fails with DeviceError, and the reason is
                // recorded in the result details.
                var detailedResult = string.Format("  PipelineStep VerifySetSnmpMco setting Mco item {0} response as failed. Reason = {1}", item.ConfigItem.ConfigItemId, McoResultReason.DeviceError);
                PipelineStep.Log.Debug(detailedResult);
                AddResultDetails(detailedResult);

                item.Response.Result = McoResultCode.Failed;
                item.Response.ResultReason = McoResultReason.DeviceError;

                item.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }
    }
}
