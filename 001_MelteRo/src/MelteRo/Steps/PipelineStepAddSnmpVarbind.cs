/*
 * Appends one SNMP varbind definition to a list kept in the pipeline's global variables under the
 * name given by the operand. The list is created and registered on first use. The oid and oidtype
 * come from the pipeline parameters, with oidtype defaulting to OctetString, and the network
 * manager builds the SnmpSetting from them. Running the step again with the same operand extends
 * the same list, which GetSnmpVarbind later reads by that name.
 */
using System;
using System.Collections.Generic;
using EapNetworkLib;
using MelteRo.Reflection;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step to Add an SNMP Setting to a list of Device Access Oids and Oid Types.
    /// </summary>
    [EapPipelineStep("AddSnmpVarbind")]
    internal class PipelineStepAddSnmpVarbind : PipelineStep
    {
        protected override Boolean Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message1 = "PipelineStep AddSnmpVarbind operand is null.  An operand specifying the name of the list to modify must be provided.  Input Validation failed.";
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            object globalList;
            List<SnmpSetting> snmpSettingList;
            if (Pipeline.GlobalVariables.TryGetValue(Operand, out globalList))
            {
                // The stored value is cast directly, so any other kind of object held under this
                // name makes the cast throw.
                snmpSettingList = (List<SnmpSetting>)globalList;
            }
            else
            {
                snmpSettingList = new List<SnmpSetting>();
                // Registering the new list means the next step with the same operand finds and
                // extends this same instance rather than starting a new one.
                Pipeline.GlobalVariables.Add(Operand, snmpSettingList);
            }

            object testOid;
            // The return value is ignored, so a missing oid leaves testOid null and null is passed
            // on to CreateSnmpSetting.
            Pipeline.Parameters.TryGetValue("oid", out testOid);

            object testOidType;
            if (!Pipeline.Parameters.TryGetValue("oidtype", out testOidType))
            {
                 testOidType = "OctetString";
            }

            string oid = (string)testOid;
            string oidtype = (string)testOidType;
            SnmpSetting setting = this.NetworkManager.CreateSnmpSetting(Pipeline, oid, oidtype);
            snmpSettingList.Add(setting);

            // The step leaves the pipeline's running result alone and passes LastResult through to
            // the next step.
            stepResult = Pipeline.LastResult;
            PipelineStep.Log.DebugFormat("  PipelineStep #{0} AddSnmpVarbind added oid: {1}",  Pipeline.ExecuteNextOrderNumber, oid );
            return true;
        }

    }
}
