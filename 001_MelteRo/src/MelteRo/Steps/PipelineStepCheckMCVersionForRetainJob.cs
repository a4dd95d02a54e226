using System;

namespace MelteRo.Steps
{
    /*****************************
     * Checking the if the given value for RetainJob or standard retainJob is currently supported by Device.
     * ****************************/
    class PipelineStepCheckMCVersionForRetainJob : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            Pipeline.Parameters.TryGetValue("ValueToSet", out object ValueToSet);
            Pipeline.Parameters.TryGetValue("MCV", out object MCV);
            string microControllerVersion = MCV?.ToString();
            string valueToSet = ValueToSet?.ToString();
            if (Pipeline.ConfigItemRequest.ConfigItemId.Equals("StoredJobTimeout"))
            {
                if (!string.IsNullOrEmpty(microControllerVersion) && microControllerVersion.CompareTo("3.0") >= 0 && microControllerVersion.CompareTo("4.1") <= 0)
                {
                    bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                    if (!isValueSupported) {
                        return false; }
                }
            }
            else if (Pipeline.ConfigItemRequest.ConfigItemId.Equals("StandardStoredJobTimeout"))
            {
                if (microControllerVersion != null && microControllerVersion.CompareTo("3.0") >= 0 && microControllerVersion.CompareTo("4.1") < 0)
                {
                    bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                    if (!isValueSupported) { return false; }
                }
            }
            if (microControllerVersion != null && microControllerVersion.CompareTo("2.6") < 0) {
                bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                if (!isValueSupported) { return false; }
            }
            stepResult = valueToSet;
                return true;
        }

        private bool IsValueSupported(string value,out object stepResult)
        {
            
            if (value.Equals("3 DAYS"))
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                string errorMessage = string.Format("The provided value is not supported by device");
                PipelineStep.Log.Error(errorMessage);
                AddResultDetails(errorMessage);
                stepResult = string.Empty;
                return false;
            }
            stepResult = value;
            return true;
        }
    }
}
