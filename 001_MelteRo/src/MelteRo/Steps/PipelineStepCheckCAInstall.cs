/*
 * Passes the FingerPrintValue parameter on as the step result. When that value is the marker
 * "NOT_SET", the step instead fails with CACertNotInstalled and names the device address. A null
 * LastResult stops the step before the parameter is read.
 */
using System;





namespace MelteRo.Steps
{
    class PipelineStepCheckCAInstall : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object fp;
            string FingerPrintValue;
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = String.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            Pipeline.Parameters.TryGetValue("FingerPrintValue", out fp);
            // The parameter must be present and must be a string: the cast throws on other types,
            // and Equals throws on null.
            FingerPrintValue = (string)fp;
            if (FingerPrintValue.Equals("NOT_SET"))
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.CACertNotInstalled;
                stepResult = Pipeline.LastResult;
                AddResultDetails(string.Format("CA certificate is not installed in device {0}", Pipeline.Access.Address));
                return false;
            }
            stepResult = FingerPrintValue;
            return true;
        }
    }
}
