/*
 * Rejects the value "3 DAYS" for stored-job timeouts on micro-controller versions that do not
 * support it, and otherwise passes the value through as the step result. For StoredJobTimeout the
 * affected range is 3.0 to 4.1 inclusive, and for StandardStoredJobTimeout it is 3.0 up to but not
 * including 4.1. For any item, versions below 2.6 are also affected. A rejection sets
 * ValueNotSupported and returns false.
 */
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
                // The upper bound here is inclusive. For example, "4.1" is checked, but "4.1.0" is
                // not, because Version treats 4.1.0 as greater than 4.1.
                if (!string.IsNullOrEmpty(microControllerVersion) && CompareVersion(microControllerVersion, "3.0") >= 0 && CompareVersion(microControllerVersion, "4.1") <= 0)
                {
                    bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                    if (!isValueSupported) {
                        return false; }
                }
            }
            else if (Pipeline.ConfigItemRequest.ConfigItemId.Equals("StandardStoredJobTimeout"))
            {
                // The upper bound here is exclusive. Only null is excluded, so an empty version
                // string still reaches CompareVersion.
                if (microControllerVersion != null && CompareVersion(microControllerVersion, "3.0") >= 0 && CompareVersion(microControllerVersion, "4.1") < 0)
                {
                    bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                    if (!isValueSupported) { return false; }
                }
            }
            // Applies to every config item and can run after one of the checks above. An empty
            // version compares as less than "2.6" in the string fallback, so it is checked here.
            if (microControllerVersion != null && CompareVersion(microControllerVersion, "2.6") < 0) {
                bool isValueSupported = IsValueSupported(valueToSet, out stepResult);
                if (!isValueSupported) { return false; }
            }
            stepResult = valueToSet;
                return true;
        }

        /// <summary>
        /// Compares versions numerically when both parse as System.Version, for example "10.0" is
        /// greater than "4.1". Otherwise it falls back to a string comparison, where "10" sorts
        /// before "4.1".
        /// </summary>
        private static int CompareVersion(string version, string other)
        {
            if (Version.TryParse(version, out Version parsed) && Version.TryParse(other, out Version parsedOther))
            {
                return parsed.CompareTo(parsedOther);
            }
            return version.CompareTo(other);
        }

        private bool IsValueSupported(string value,out object stepResult)
        {
            
            // Only the exact, case-sensitive text "3 DAYS" is rejected.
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
