/*
 * Checks the lock IDs in the last pipeline result against the list in the "LockId" parameter. Both
 * are JSON objects with a locks array of entries carrying lockId. The step fails with InvalidInput
 * if any result ID is absent from the parameter list, or if any lock entry in the result lacks a
 * lockId. Otherwise the last result passes through unchanged.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    /*****************************
     * Checking the lockIds passed in the request and validating it againg the device supported lockids
     * ****************************/
    class PipelineStepCheckCacLocks : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            bool result=true;
            Pipeline.Parameters.TryGetValue("LockId", out object deviceSupportedLockIdParameter);
            Object device_LockID = Pipeline.LastResult;
            var deviceSupportedLockId = JObject
                .Parse(deviceSupportedLockIdParameter?.ToString()).SelectTokens("locks[*].lockId").ToList();
            var lockIdsFromDevice = JObject
                .Parse(device_LockID?.ToString()).SelectTokens("locks[*].lockId").ToList();
            int lockCount = JObject
                .Parse(device_LockID?.ToString()).SelectTokens("locks[*]").ToList().Count;
            result = CheckCACLocks(lockIdsFromDevice, deviceSupportedLockId);
            // Entries count more than IDs when an entry has no lockId. For example, three locks
            // with two lockIds fail here even if both IDs are allowed.
            if (lockIdsFromDevice.Count != lockCount)
            {
                result = false;
                AddResultDetails("LockId is missing in the passed request ");
            }
            if (!result)
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                stepResult = string.Empty;
                return false;
            }
            stepResult = Pipeline.LastResult;
            return true;

        }
        public bool CheckCACLocks(System.Collections.Generic.List<Newtonsoft.Json.Linq.JToken> lockIdToSet,System.Collections.Generic.List<Newtonsoft.Json.Linq.JToken> lockIdFromDevice)
        {
            bool result = true;
            int invalidLockId = 0;
            string invalidLockString = "";
            System.Collections.Generic.List<string> invalidLocks = new System.Collections.Generic.List<string>();
            string[] arr = new string[] { };

            foreach (Newtonsoft.Json.Linq.JToken item in lockIdToSet)
            {
                // If the allowed list is empty, no ID is rejected.
                if (lockIdFromDevice.Count >= 1)
                {
                    // Contains uses the token's Equals, which for JValue compares values rather
                    // than references.
                    if (!lockIdFromDevice.Contains(item))
                    {
                        invalidLockId = invalidLockId + 1;
                        result = false;
                        invalidLocks.Add(item.ToString());
                        // Rebuilt after each miss, so it ends up listing every rejected ID, for
                        // example "L5,L9".
                        invalidLockString = string.Join(",", invalidLocks.ToArray());
                    }
                }
            }
            if (invalidLockId >= 1)
            {
                var errorResponseMessage = "Invalid lockId is passed in the request that the device does not support." +
                                           "The invalid lock's are :" + invalidLockString;
                AddResultDetails(errorResponseMessage);
                PipelineStep.Log.Info(errorResponseMessage);
            }
            return result;
           
            
        }
    }
}
