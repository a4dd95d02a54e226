/*
 * Turns a certificate-signing-request response whose FailureDetails mention FaultException into a
 * Failed result with the InvalidInput reason.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;

using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using EapNetworkLib;

using MelteRo;

namespace McoTranslation.CustomProcessors.CertCreateCSR
{
    internal class CertCreateCsrResponseProcessor : McoResponseProcessor
    {
        public CertCreateCsrResponseProcessor(McoDeviceResponse mcoResponse,
                                 RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }
        public override bool Process(string mcoName)
        {
            var response = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            // FirstOrDefault yields a default pair when no MCO matches, so that case is caught
            // before ResultDetails is read.
            String failureDetails = response.Equals(default(KeyValuePair<Mco, McoResponseResult>)) ? null : response.Value.ResultDetails?["FailureDetails"];
            if (failureDetails != null && failureDetails.Contains("FaultException"))
            {
                response.Value.ResultCode = McoResultCode.Failed;
                response.Value.ResultReason = McoResultReason.InvalidInput;
                // Any other entries in ResultDetails are dropped, leaving only FailureDetails.
                response.Value.ResultDetails = new NameValueCollection { { "FailureDetails", failureDetails.ToString() } };
            }
            return true;
        }
    }
}
