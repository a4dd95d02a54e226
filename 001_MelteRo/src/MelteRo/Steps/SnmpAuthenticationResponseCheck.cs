/*
 * Shared check for SNMP write credentials, taking the pipeline as an argument so several steps can
 * call it. If the SNMP v1 read-write write failed but SNMP v3 authentication succeeded, the config
 * item is marked successful. If v1 failed, no v3 credentials are configured and the address is not
 * a WPP device, the item is failed and false is returned. Every other case, and the v3 success
 * case too, passes the previous result through and returns true.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    static class SnmpAuthenticationResponseCheck
    {
        private static readonly IEapLogger Log = EapLog.MelteRoraryLog;

        public static bool SnmpWriteResponseCheck(IPipeline pipeline, out object stepResult)
        {
            string err = null;
            if (pipeline.DeviceResponse != null &&
                pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse == CredentialAuthenticationResponse.Failed &&
                pipeline.DeviceResponse.AuthenticationResponses.SnmpV3Response == CredentialAuthenticationResponse.Success)
            {
                // Overrides any earlier result, because the v3 success makes up for the v1 write
                // failure; execution then falls through to return true.
                pipeline.ConfigItemResponse.Result = McoResultCode.Success;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.None;
            }
            else if (pipeline.DeviceResponse != null &&
                    pipeline.DeviceResponse.AuthenticationResponses.SnmpV1ReadWriteWriteResponse == CredentialAuthenticationResponse.Failed &&
                     !pipeline.Access.Credentials.HasSnmpV3Credentials && !EapNetworkLib.DeviceAddress.IsWppDevice(pipeline.Access.Address))
            {
                pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                pipeline.ConfigItemResponse.ResultReason = McoResultReason.SnmpReadWriteVerificationFailed;
                // The message uses the pipeline's next order number to name the step.
                err = string.Format("PipelineStep #{0}: SetCommunityName failed during verification,Write attempt skipped.", pipeline.ExecuteNextOrderNumber);
                stepResult = err;
                pipeline.ConfigItemResponse.ResultDetails.Add("FailureDetails", err);
                Log.WarnFormat(err);
                return false;
            }
            // When DeviceResponse is null neither branch applies and the previous result is passed
            // through unchanged.
            stepResult = pipeline.LastResult;
            return true;
        }
    }
}
