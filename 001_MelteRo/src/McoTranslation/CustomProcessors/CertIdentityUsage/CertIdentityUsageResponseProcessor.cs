/*
 * Rewrites the result of a certificate identity usage response according to text found in its
 * FailureDetails. Three independent substring checks run in turn, so more than one can apply to
 * the same failure. An unmet-usage message becomes IPSecUsageNotSupportedOnDevice. A failed
 * network identity set is reported as success. Invalid certificate data becomes Failed with
 * InvalidInput and an explanatory ResultReason entry.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using EapNetworkLib;

using MelteRo;

namespace McoTranslation.CustomProcessors.CertIdentityUsage
{
    internal class CertIdentityUsageResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public CertIdentityUsageResponseProcessor(McoDeviceResponse mcoResponse,
                                 RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }
        public override bool Process(string mcoName)
        {
            var response = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
            if (response.Value?.ResultDetails?["FailureDetails"] != null)
            {
                // The details are captured here, so the checks below still test the original text
                // even after the first check replaces ResultDetails.
                string failureDetails = response.Value.ResultDetails?["FailureDetails"];
                if (failureDetails.Contains("Selected certificate does not meet the criteria for the requested usage."))
                {
                    // Only the details change here; the result code and reason stay as they were.
                    response.Value.ResultDetails = new NameValueCollection { { "FailureDetails", "IPSecUsageNotSupportedOnDevice" } };
                }
                if (failureDetails.Contains("NetworkIdentityFailedToSetOnDevice"))
                {
                    // Only the code is changed, so the existing reason and details are kept.
                    response.Value.ResultCode = McoResultCode.Success;
                }
                if (failureDetails.Contains("invalidCertData"))
                {
                    response.Value.ResultCode = McoResultCode.Failed;
                    response.Value.ResultReason = McoResultReason.InvalidInput;
                    // This appends to whichever collection is current. If the first check matched,
                    // that is the replacement collection, so it ends up holding both entries.
                    response.Value.ResultDetails.Add("ResultReason", "The certificate provided is not supported by the device");
                    PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}", RequestOperationType.Set, mcoName, response.Value.ResultCode, response.Value.ResultReason));
                }
            }
            return true;
        }
    }
}
