/*
 * Adjusts a Get response for the SNMP v1/v2 read verification entry so that the SET_NoMatch value,
 * the SnmpReadVerificationFailed reason and a Failed code end up together. It applies whichever of
 * them the device produced. Only the first entry matching either name is changed in place, and the
 * three checks are tried in order with at most one applying.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors
{
    internal class VerifySnmpV1V2ReadMcoResponseProcessor : McoResponseProcessor
    {
        public VerifySnmpV1V2ReadMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Get)
            {
                var responseToUpdate = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("VerifySnmpV1V2Read")
                        || a.Key.Name.Equals("VerifySnmpV1V2ReadUsingRequestCredential"));

                // backward compatibility modification.
                if ((string)responseToUpdate.Key.Value == "SET_NoMatch")
                {
                    // A SET_NoMatch value takes precedence: the reason and code are forced to the
                    // read verification failure.
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpReadVerificationFailed;
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if (responseToUpdate.Value.ResultReason == McoResultReason.SnmpReadVerificationFailed)
                {
                    // A reason already at read verification failure gets the matching value and a
                    // Failed code.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if(mcoResponse.DeviceResultCode == DeviceResultCode.SnmpReadAuthenticationFailure)
                {
                    // If neither the value nor the reason shows it, a device-level SNMP read
                    // authentication failure is copied onto the entry as a full mismatch.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpReadVerificationFailed;
                }
            }
            // Returns true whether or not anything changed, including for non-Get operations.
            return true;
        }
    }
}
