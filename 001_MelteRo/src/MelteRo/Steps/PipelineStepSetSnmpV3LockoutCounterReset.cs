using System;
using MelteRo.Pipes;
using MelteRo.Reflection;
using static MelteRo.Steps.Cdm.Snmp;
using Newtonsoft.Json;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// New Pipeline Step to support the SNMP Get or Set using url.
    /// </summary>
    [EapPipelineStep("SetSnmpV3LockoutCounterReset")]
    internal class PipelineStepSetSnmpV3LockoutCounterReset : PipelineStepGetSetSnmpV3Url
    {
        #region Snmp-Sets

        /// <summary>
        /// Serializes the SnmpV3LockoutCounterReset parameters into a JSON string.
        /// </summary>
        /// <param name="value">The SNMPv3 lockout counter reset duration.</param>
        /// <returns>The serialized request.  May be empty if an error occurs.</returns>
        public string SnmpV3SetSNMPV3LockoutCounterReset(string value)
        {
            string jsonString = string.Empty;
            // A null input makes ToLower throw NullReferenceException. That is not a
            // JsonSerializationException, so it escapes the catch in Execute.
            value = value.ToLower();

            SnmpV3LockoutCounterReset payload = new SnmpV3LockoutCounterReset();
            // Every request carries version "1.1.0" along with the single lockout counter reset
            // field.
            payload.version = "1.1.0";
            payload.lockoutCounterReset = value;

            jsonString = JsonConvert.SerializeObject(payload);

            return jsonString;
        }

        #endregion

        #region PipelineStep Implementation
        /// <summary>
        /// Implementation of PipelineStep.Execute()
        /// Performs an HTTP SET using the PipelineStepGetSetSnmpV3Url.SnmpV3Account (url) NVRAM setting as an endpoint using RawRequest.
        /// </summary>
        /// <returns>True on success, false on failure.  Details are recorded in pipeline.Result.</returns>
        protected override Boolean Execute(out object stepResult)
        {
            String requestString = string.Empty;
            object value = null;
            // If Parameters is null or the key is absent, value stays null and the payload builder
            // throws.
            Pipeline.Parameters?.TryGetValue("PipelineInputValue", out value);

            // LastResult must be a string or null, or this cast throws InvalidCastException.
            String requestUrl = (String)Pipeline.LastResult;
            try
            {
                String setSnmpV3Url = this.SnmpV3Account(requestUrl);
                String payload = this.SnmpV3SetSNMPV3LockoutCounterReset((String)value);
                // The set response content becomes the step result whether or not the read-back
                // matches.
                requestString = NetworkManager.SetRawData(this.Pipeline, setSnmpV3Url, payload).Content;
                // The read-back is compared with the original value, not the lowercased one. The
                // comparison ignores case, so "10M" sent as "10m" still verifies.
                if (VerifyMethod(setSnmpV3Url, value.ToString()) == false)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    stepResult = requestString;

                    AddResultDetails("SetVerifyFailed for SnmpV3PasswordResetLockoutCounterInterval");
                    return false;
                }
            }
            catch (JsonSerializationException jsonSerializationException)
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;
                String errorMessage = string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, jsonSerializationException.InnerException != null ? jsonSerializationException.InnerException.Message : jsonSerializationException.Message);
                PipelineStep.Log.Debug(errorMessage);
                stepResult = requestString;

                AddResultDetails("Handling JsonSerializationException for PipelineStepSetSnmpV3LockoutCounterReset");
                return false;
            }
            stepResult = requestString;
            return true;
        }
        #endregion

        #region VerifyMethod

        /// <summary>
        /// Uses the method SnmpV3SetSNMPV3LockoutCounterReset URL to verify the SnmpV3LockoutCounterReset result
        /// </summary>
        /// <returns>True on Verify Success.  False on Verify Failure.</returns>
        private Boolean VerifyMethod(String url, String value)
        {
            String jsonString = string.Empty;
            String requestString = NetworkManager.GetRawData(Pipeline, url).Content;
            // The raw response is passed through ParsePCConnectedDeviceResponse before it is
            // deserialized.
            requestString = Pipeline.ParsePCConnectedDeviceResponse(requestString);
            SnmpV3LockoutCounterReset snmpV3SetSNMPV3LockoutCounterReset = JsonConvert.DeserializeObject<SnmpV3LockoutCounterReset>(requestString);
            // Success is set only on a match. On a mismatch Execute records Failed with
            // SetVerifyFailed.
            if (string.Compare(snmpV3SetSNMPV3LockoutCounterReset.lockoutCounterReset, value, StringComparison.OrdinalIgnoreCase) == 0)
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                return true;
            }
            return false;
        }

        #endregion
    }
}
