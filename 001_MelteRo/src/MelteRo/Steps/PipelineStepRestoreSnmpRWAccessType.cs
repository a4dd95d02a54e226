/*
 * Writes an SNMP v1/v2 access type back to the device, chosen from the snmpRWAccess global
 * variable. V1roV3rw writes type 2 and flags read-only mode in the device response, V1naV3rw
 * writes type 3, and any other non-empty value writes 1. The chosen type becomes the step result
 * so that later steps can read it.
 */
using System;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepRestoreSnmpRWAccessType : PipelineStep
    {
        private const string oid = ".1.3.6.1.4.1.11.2.4.3.7.27.0";
        private INetworkManagerSnmp snmpManager;

        #region Internal Methods
        /// <summary>
        /// Falls back to NetworkManager.Instance. Execute calls NetworkManager directly, so a value
        /// assigned here is not used by the write below.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager { private get { return snmpManager ?? NetworkManager.Instance; } set { snmpManager = value; } }
        #endregion Internal Methods


        #region Protected Methods
        protected override bool Execute(out object stepResult)
        {
            try
            {
                object snmpRWAccess;

                Pipeline.GlobalVariables.TryGetValue("snmpRWAccess", out snmpRWAccess);
                string snmpV1V2AccessType = "1";
                string snmpRWAccessValue = snmpRWAccess?.ToString();
                Log.Debug("Changing the Snmp RWAccess to the correct one. Inorder to avoid changing the state of SnmpV1V2 as part of SnmpV3 SET");

                // With no stored value nothing is written to the device, yet the step still
                // returns true with 1 as its result.
                if (!string.IsNullOrEmpty(snmpRWAccessValue))
                {
                    if (snmpRWAccessValue.ToString().Equals("V1roV3rw"))
                    {
                        // Restore this value if it was originally read only
                        snmpV1V2AccessType = "2";
                        Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode = true;
                    }
                    // Checked independently of the test above; the two strings cannot both match,
                    // so at most one of them changes the default.
                    if (snmpRWAccessValue.ToString().Equals("V1naV3rw"))
                    {
                        //Restore this value if it was originally disabled
                        snmpV1V2AccessType = "3";
                    }
                    NetworkManager.SetSnmpValue(Pipeline, oid, SnmpOidType.Integer.ToString(), snmpV1V2AccessType, false, true);
                }

                //Storing the restored value in this Step, this value might be consumed in the further steps of the Pipeline
                stepResult = snmpV1V2AccessType;
                return true;
            }
            catch (Exception e)
            {
                // Formatting the exception itself rather than its Message puts its type, inner
                // exceptions and stack trace into the details.
                string errorMessageDetails = string.Format("PipelineStepRestoreSnmpRWAccessType.Execute failed to restore the accesstype on the device = {0}", e);
                Log.Error(errorMessageDetails);
                AddResultDetails(errorMessageDetails);
                stepResult = Pipeline.LastResult;
            }
            return false;
        }
        #endregion Protected Methods
    }
}
