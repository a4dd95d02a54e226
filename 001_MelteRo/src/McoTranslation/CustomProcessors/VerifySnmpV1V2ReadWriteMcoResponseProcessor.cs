/*
 * Adjusts a Get response for the SNMP v1/v2 read-write verification entry. It brings a SET_NoMatch
 * value, a read verification failure reason or an SNMP set authorization failure into the form of
 * a Failed result with SET_NoMatch. The first entry matching either name is changed in place. The
 * branches are tried in order and only one applies.
 */
using System;
using System.Linq;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.CustomProcessors
{
    internal class VerifySnmpV1V2ReadWriteMcoResponseProcessor : McoResponseProcessor
    {
        public VerifySnmpV1V2ReadWriteMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Get)
            {
                var responseToUpdate = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("VerifySnmpV1V2ReadWrite")
                || a.Key.Name.Equals("VerifySnmpV1V2ReadWriteUsingRequestCredential"));


                // backward compatibility modification.
                if ((string)responseToUpdate.Key.Value == "SET_NoMatch")
                {
                    // A SET_NoMatch value sets the read-write failure reason and a Failed code.
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpReadWriteVerificationFailed;
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if (responseToUpdate.Value.ResultReason == McoResultReason.SnmpReadVerificationFailed)
                {
                    // Here the reason tested is the read failure reason; it is left as it is,
                    // while the value and code are brought in line.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                }
                else if (responseToUpdate.Value.ResultReason == McoResultReason.SnmpSetAuthorizationFailed)
                {
                    // A rejected SNMP set is reported as a read-write verification failure.
                    responseToUpdate.Key.Value = "SET_NoMatch";
                    responseToUpdate.Value.ResultCode = McoResultCode.Failed;
                    responseToUpdate.Value.ResultReason = McoResultReason.SnmpReadWriteVerificationFailed;
                }
            }
            // Returns true on every path.
            return true;
        }
    }
}
