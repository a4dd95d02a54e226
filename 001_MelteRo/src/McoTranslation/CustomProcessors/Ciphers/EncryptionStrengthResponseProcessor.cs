/*
 * Rewrites the result of a Set on an encryption-strength MCO when the failure details report a
 * bad-value or general error at some index. Such a result becomes InvalidInput and is tagged
 * InvalidEncryptionStrength in its result details. Get responses and other failure texts pass
 * through unchanged.
 */
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.Ciphers
{
    class EncryptionStrengthResponseProcessor : McoResponseProcessor
    {
        // EAP Logger
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        // EAP Logger
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;

        public EncryptionStrengthResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                //To retrieve the Encryption Strength Mco response Key and value
                var mcoResponseKvP = mcoResponse.McoResponses.FirstOrDefault((a) => a.Key.Name.Equals(mcoName));
                // The requested value is read here only to name it in the log line below, and it
                // is null when the key holds none.
                var value = mcoResponseKvP.Key.Value?.ToString();
                var encryptionStrength = mcoResponseKvP.Value.ResultDetails?["FailureDetails"];
                if (encryptionStrength != null)
                {
                    // Matching is by substring, so a FailureDetails text containing "BadValue
                    // error at index" followed by any index qualifies.
                    if (encryptionStrength.Contains("BadValue error at index") || encryptionStrength.Contains("GeneralError error at index"))
                    {
                        mcoResponseKvP.Value.ResultReason = McoResultReason.InvalidInput;
                        mcoResponseKvP.Value.ResultDetails.Add("ResultReason", "InvalidEncryptionStrength");
                        PipelineLog.Debug(String.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                                      RequestOperationType.Set, mcoName, mcoResponseKvP.Value.ResultCode, mcoResponseKvP.Value.ResultReason));
                        PipelineLog.Debug("The reason of InvalidInput: " + value + " is not supported");
                    }
                }
            }
            // Returns true in every case, including when nothing was rewritten.
            return true;
        }
    }
}
