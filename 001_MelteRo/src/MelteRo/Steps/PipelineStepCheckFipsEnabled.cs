/*
 * Checks the previous step's encryption strength against one SNMP integer read from the device.
 * When the device reports "1" and the strength is "Low" or "Medium", the step sets
 * EncryptionStrengthNotConfiguredFipsEnabled and returns false. In every other case LastResult
 * passes through unchanged.
 */
using System;
using EapNetworkLib;





namespace MelteRo.Steps
{
    class PipelineStepCheckFipsEnabled : PipelineStep
    {


        protected override bool Execute(out object stepResult)
        {

            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = String.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            try
            {
                object encryptionStrength = Pipeline.LastResult;

                // SnmpGet returns an empty string on SnmpSettingException, which never equals "1",
                // so such a device is treated as passing the check.
                if (SnmpGet().Equals("1"))
                {
                    // LastResult is compared with object.Equals, so it matches only when it is a
                    // string "Low" or "Medium" in exactly that casing; Pipeline.Result itself is
                    // left unchanged.
                    if (encryptionStrength.Equals("Low") || encryptionStrength.Equals("Medium"))
                    {
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.EncryptionStrengthNotConfiguredFipsEnabled;
                        stepResult = Pipeline.LastResult.ToString();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, including SNMP errors other than SnmpSettingException, ends
                // here and returns false with LastResult unchanged.
                string msg = string.Format("Exception caught in EncryptionStrength {0}", (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                PipelineStep.Log.Debug(msg);
                AddResultDetails(msg);
                stepResult = Pipeline.LastResult;
                return false;
            }
            stepResult = Pipeline.LastResult;

            return true;
        }

        private string SnmpGet()
        {
            try
            {
                return NetworkManager.GetSnmpValue(Pipeline, ".1.3.6.1.4.1.11.2.4.3.20.59.0", "Integer");
            }
            catch (SnmpSettingException)
            {
                return "";
            }
        }
    }
}
