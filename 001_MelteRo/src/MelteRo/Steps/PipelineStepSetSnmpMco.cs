/*
 * Writes a group of MCO items to a device over SNMP. The item requests and the group name come
 * from pipeline parameters, and the group name is found through a parameter that holds its key.
 * Before any write, the step fails the whole item list when the device is in SNMP v1 read-only
 * mode, has no v3 credentials and is not a WPP device. It also stops when the SNMP write
 * authentication check fails. Each item in the group is then set using the address, value type and
 * optional delay from its metadata, and a failed set marks only that item.
 */
using McoCommonLib.MCObjectModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelteRo.Steps
{
    class PipelineStepSetSnmpMco : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("McoItems", out object mcoItems);
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out object listParmKeyName);
            // The lookup takes two steps: listForEachItemValue names another parameter, and that
            // parameter's value is the group name. For example, listForEachItemValue = "groupKey"
            // and groupKey = "G1" give groupName "G1".
            Pipeline.Parameters.TryGetValue((string)listParmKeyName, out object listKeyName);
            List<ConfigItemRequest> mcoItemsRequest = (List<ConfigItemRequest>)mcoItems;
            string groupName = (string)listKeyName;

            object metadata;
            object capabilities;
            object delay;
            string addr;
            string type;
            string value;
            int nDelay;

            // Fail fast if device in ReadOnly and we do not have credentials to access.
            if (Pipeline.DeviceResponse != null
                && Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode
                && !Pipeline.Access.Credentials.HasSnmpV3Credentials
                && !EapNetworkLib.DeviceAddress.IsWppDevice(Pipeline.Access.Address))
            {
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SnmpReadOnlyMode;
                // Fails every item in the list, not only those in the group. Each item copies the
                // pipeline result and reason set just above, so those two lines must come first.
                SetMcoItemsResponseResultToFailed(mcoItemsRequest);
                string strOperandFail = string.Format("  PipelineStep #{0} SetSnmpMco: Device in SNMP ReadOnly mode.  Write attempt skipped.", Pipeline.ExecuteNextOrderNumber);
                stepResult = strOperandFail;
                Log.WarnFormat(strOperandFail);
                AddResultDetails(strOperandFail);
                return false;
            }

            // On failure the check assigns stepResult itself, and that value is returned
            // unchanged.
            if (!SnmpAuthenticationResponseCheck.SnmpWriteResponseCheck(Pipeline, out stepResult))
            {
                return false;
            }

            // Only requests whose metadata identifier matches groupName are written. Every request
            // in the list must carry McoMetadata among its parameters for this filter to run.
            foreach (ConfigItemRequest mcoREquest in mcoItemsRequest.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == groupName))
            {
                // Reset for each item so that one item's delay does not carry over to the next.
                nDelay = 0;
                mcoREquest.ConfigItem.Parameters.TryGetValue("McoMetadata", out metadata);
                McoMetadata metadataMco = (McoMetadata)metadata;

                // Items with no DeviceValueType capability are written as OctetString.
                if (!metadataMco.Capabilities.TryGetValue("DeviceValueType", out capabilities))
                {
                    capabilities = "OctetString";
                }
                if (metadataMco.Capabilities.TryGetValue("SetDelay", out delay))
                {
                    // The delay is parsed with the invariant culture, so "250" gives 250 whatever
                    // the machine's locale.
                    nDelay = Convert.ToInt32(delay, CultureInfo.InvariantCulture);
                }

                addr = metadataMco.Identifier.Id;
                type = (string)capabilities;
                value = mcoREquest.ConfigItem.Value.ToString();

                try
                {
                    NetworkManager.SetSnmpValue(Pipeline, addr, type, value, false, IgnoreExceptions, nDelay);
                }
                catch (EapNetworkLib.SnmpSettingException ex)
                {
                    // A failed set records the pipeline's current reason on this item only and the
                    // loop moves to the next item, so the step still returns true.
                    mcoREquest.Response.Result = McoTranslation.Message.McoResultCode.Failed;
                    mcoREquest.Response.ResultReason = Pipeline.ConfigItemResponse.ResultReason;
                    mcoREquest.Response.DeviceResponse = Pipeline.DeviceResponse;
                    string strOperand = string.Format("SNMP SetSnmpMco failed.  oid = {0} type = {1}  value = {2} : {3}", addr, type, value, ex);
                    stepResult = strOperand;
                    Log.Error(strOperand);
                    AddResultDetails(strOperand);
                }
            }
            // The step's result is the pipeline's previous result. Per-item failures are reported
            // through item responses and result details instead.
            stepResult = Pipeline.LastResult;
            Log.DebugFormat("  PipelineStep #{0} SetSnmpMco complete. ", Pipeline.ExecuteNextOrderNumber);
            return true;
        }

        /// <summary>
        /// Copies the pipeline's current result, reason and device response onto each item, so the
        /// pipeline response must be set before this is called.
        /// </summary>
        private void SetMcoItemsResponseResultToFailed(IEnumerable<ConfigItemRequest> mcoItems)
        {
            foreach (ConfigItemRequest mcoItem in mcoItems)
            {
                Log.DebugFormat("  PipelineStep SetSnmpMco setting Mco item {0} response as failed. Reason = {1}",
                    mcoItem.ConfigItem.ConfigItemId,
                    Pipeline.ConfigItemResponse.ResultReason);
                mcoItem.Response.Result = Pipeline.ConfigItemResponse.Result;
                mcoItem.Response.ResultReason = Pipeline.ConfigItemResponse.ResultReason;
                mcoItem.Response.DeviceResponse = Pipeline.DeviceResponse;
            }
        }
    }
}
