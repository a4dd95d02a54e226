/*
 * Writes one value to an SNMP OID on the device. Execute validates input, picks the value from
 * Operand or the previous step's result, and reads the oid, oidtype and setDelay parameters. It
 * refuses writes to a device in SNMPv1 read-only mode or one failing SnmpWriteResponseCheck, then
 * calls SnmpManager.SetSnmpValue with verification on unless disableSetVerify is true. On success
 * the written value is the step result; an SnmpSettingException is logged and recorded and the
 * step returns false.
 */
namespace MelteRo.Steps
{
    using System;
    using MelteRo.Pipes;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;

    /// <summary>
    /// The Set SNMP Pipeline Step sets a value to an SNMP OID.
    /// The SNMP Pipeline Step reports a successful execution by storing the configured
    /// string value in both the step results and the accumulator.
    /// </summary>
    internal class PipelineStepSetSnmp : PipelineStep
    {
        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// While no manager is set, each read falls back to NetworkManager.Instance.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager
        {
            private get { return this.snmpManager ?? NetworkManager.Instance; }

            set { this.snmpManager = value; }
        }

        /// <summary>
        /// Executes the step.
        /// </summary>
        /// <param name="stepResult">Output parameter to place the step results into.</param>
        /// <returns>Returns true if the step succeeded, returns false if the step failed.</returns>
        protected override bool Execute(out object stepResult)
        {
            string validateResult;
            if (!ValidateInput(typeof(string), out validateResult))
            {
                stepResult = validateResult;
                return false;
            }

            string value;
            bool isVariable = false;
            string stripVariable = string.Empty;

            // Any non-null Operand counts as the value source, and every $ in it is removed to
            // form the parameter name.
            if (Operand != null)
            {
                isVariable = true;
                stripVariable = Operand.Replace("$", string.Empty);
            }

            if (isVariable)
            {
                object variableObject;
                Pipeline.Parameters.TryGetValue(stripVariable, out variableObject);
                // Only an Operand starting with $ and naming a present parameter uses that
                // parameter: $contact with contact=admin writes admin, while a missing parameter
                // or a plain Operand writes the Operand text itself.
                if (Operand.StartsWith("$") && variableObject != null)
                {
                    value = variableObject.ToString();
                }
                else
                {
                    value = Operand;
                }
            }
            else
            {
                // Without an Operand the previous step's result is written; the cast throws if
                // that result is not a string.
                value = (string)Pipeline.LastResult;
            }

            object oidObject;
            Pipeline.Parameters.TryGetValue("oid", out oidObject);

            object oidTypeObject;
            if (!Pipeline.Parameters.TryGetValue("oidtype", out oidTypeObject))
            {
                oidTypeObject = "OctetString";
            }

            object setDelayObject;
            int setDelay = 0;
            if (Pipeline.Parameters.TryGetValue("setDelay", out setDelayObject))
            {
                // setDelay is converted with Convert.ToInt32 and defaults to 0; a non-numeric
                // value throws here, outside the try.
                setDelay = Convert.ToInt32(setDelayObject);
            }

            var oid = (string)oidObject;
            var oidType = (string)oidTypeObject;

            // Read-only mode blocks the write only when the device has no SNMPv3 credentials and
            // its address is not a Wpp device; the failure is recorded on ConfigItemResponse.
            if (Pipeline.DeviceResponse != null && Pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadOnlyMode && !Pipeline.Access.Credentials.HasSnmpV3Credentials && !DeviceAddress.IsWppDevice(Pipeline.Access.Address))
            {
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.SnmpReadOnlyMode;

                string errorMessage = string.Format("  PipelineStep #{0} SetSnmp: Device in SNMP ReadOnly mode.  Write attempt skipped.", Pipeline.ExecuteNextOrderNumber);
                stepResult = errorMessage;
                this.AddResultDetails(errorMessage);
                PipelineStep.Log.WarnFormat(errorMessage);
                return false;
            }

            // SnmpWriteResponseCheck sets stepResult itself, which is returned as is when it stops
            // the write.
            if (!SnmpAuthenticationResponseCheck.SnmpWriteResponseCheck(Pipeline, out stepResult))
            {
                return false;
            }

            object disableSetVerifyObject;
            try
            {
                Pipeline.Parameters.TryGetValue("disableSetVerify", out disableSetVerifyObject);
                string disableSetVerifyString = disableSetVerifyObject as string;
                // The comparison is case-insensitive against True, so true or TRUE disables
                // verification; any other value or no parameter keeps it on.
                if (disableSetVerifyString != null && disableSetVerifyString.Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SnmpManager.SetSnmpValue(Pipeline, oid, oidType, value, false, this.IgnoreExceptions, setDelay);
                }
                else
                {
                    this.SnmpManager.SetSnmpValue(Pipeline, oid, oidType, value, true, this.IgnoreExceptions, setDelay);
                }

                stepResult = value;
                PipelineStep.Log.DebugFormat("  PipelineStep #{0} SetSnmp raw: {1} = {2}", Pipeline.ExecuteNextOrderNumber, oid, this.Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value));
                return true;
            }
            catch (SnmpSettingException e)
            {
                string errMessage = string.Format("SNMP SetSnmpValue failed.  oid = {0} type = {1} value = {2} : {3}", oid, oidType, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(value), e);
                stepResult = errMessage;
                PipelineStep.Log.Error(errMessage);

                this.AddResultDetails(errMessage);

                return false;
            }
        }
    }
}
