/*
 * Adjusts a Get response for the SNMP v3 verification entry in two stages. First, failure details
 * naming EapUnauthorizedAccessException turn the reason into HttpAuthorizationFailed. Then the
 * first branch that matches aligns the value, code and reason around SET_NoMatch, or records the
 * outcome on the shared DeviceAuthenticationResponse. Stage order matters: the first stage can
 * overwrite a SnmpV3VerificationFailed or ValueNotPresent reason, so the branches testing those
 * reasons then no longer match.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors
{
    internal class VerifySnmpV3McoResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public VerifySnmpV3McoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Get)
            {
                var responseToUpdate = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("VerifySnmpV3")
                        || a.Key.Name.Equals("VerifySnmpV3UsingRequestCredential"));

                // Modifying the HttpAuthorizationFailure response

                string failureDetailsValue = responseToUpdate.Value.ResultDetails != null ? (string)responseToUpdate.Value.ResultDetails["FailureDetails"] : null;
                // ResultDetails may be null, in which case the exception check is skipped and the
                // FailureDetails entry is never read.
                if (failureDetailsValue != null && failureDetailsValue.Contains("EapUnauthorizedAccessException"))
                {
                    responseToUpdate.Value.ResultReason = McoResultReason.HttpAuthorizationFailed;
                    // Appends to the existing details collection, which the null check above
                    // guarantees is present.
                    responseToUpdate.Value.ResultDetails.Add("ResultReason", "Updating the response to HttpAuthorizationFailed as EapUnauthorizedAccessException is caught");

                }

                // backward compatibility modification
                if ((string)responseToUpdate.Key.Value == "SET_NoMatch")
                {
                    // A SET_NoMatch value overrides any reason, including HttpAuthorizationFailed
                    // set in the first stage.
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if (responseToUpdate.Value.ResultReason == McoResultReason.SnmpV3VerificationFailed)
                {
                    // A reason already at SNMP v3 verification failure gets the matching value and
                    // a Failed code.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if (mcoResponse.DeviceResultCode == DeviceResultCode.SnmpV3AuthenticationFailure)
                {
                    // A device-level SNMP v3 authentication failure marks the entry as a full
                    // mismatch.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                }
                else if ((string) responseToUpdate.Key.Value == "SET_Match")
                {
                    // Only a SET_Match value records Success on the device authentication
                    // response; the earlier branches leave it untouched.
                    mcoResponse.DeviceAuthenticationResponse.SnmpV3Response = CredentialAuthenticationResponse.Success;
                }
                else if (responseToUpdate.Value.ResultReason == McoResultReason.ValueNotPresent)
                {
                    // A missing value is treated as a failed verification, and the device
                    // authentication result is reset to None.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpV3VerificationFailed;
                    mcoResponse.DeviceAuthenticationResponse.SnmpV3Response = CredentialAuthenticationResponse.None;
                }
            }
            // Returns true whether or not anything changed.
            return true;
        }
    }
}
