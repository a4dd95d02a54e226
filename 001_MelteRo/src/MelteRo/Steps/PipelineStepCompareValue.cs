/*
 * Maps the previous step's "True" or "False" result to a numeric string. "False" becomes "0", and
 * "True" becomes an integer read from the device over SNMP, raised to at least 3. Any other result
 * passes through unchanged, and ConditionCode is not touched.
 */
using System;
using System.Globalization;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    internal class PipelineStepCompareValue : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                string message = $@"pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.";
                Log.Error(message);
                AddResultDetails(message);
                return false;
            }
            var resultString = Pipeline.LastResult.ToString();
            string oid = "1.3.6.1.4.1.11.2.4.3.20.70.0";
            string snmpType = "Integer";

            // The SNMP read happens before the result is inspected, so it runs even for "False" or
            // other results. A failed conversion throws out of the step.
            int valueInt =
                Convert.ToInt32(NetworkManager.GetSnmpValue(Pipeline, oid, snmpType), CultureInfo.InvariantCulture);

            if (resultString == "True")
            {
                // For example, a device value of 5 yields "5", while a value of 1 yields "3".
                if (valueInt >= 3)
                {
                    stepResult = Convert.ToString(valueInt, CultureInfo.InvariantCulture);
                    return true;
                }

                stepResult = Convert.ToString(3, CultureInfo.InvariantCulture);
                return true;
            }

            if (resultString == "False")
            {
                stepResult = Convert.ToString(0, CultureInfo.InvariantCulture);
                return true;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }

    }
}
