/*
 * Adjusts the device's response for the SyslogServer item after a Set so that rejected values are
 * reported as ValueNotSupported. A fault text containing BadValue error gets Failed with
 * ValueNotSupported. An InvalidInput reason gets the same code and reason, a fixed explanation,
 * and a debug entry in the pipeline log. Other operation types pass through unchanged.
 */
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using System.Collections.Specialized;
using System.Linq;

namespace McoTranslation.CustomProcessors.SyslogServer
{
    class SylogServerResponseProcessor : McoResponseProcessor
    {
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public SylogServerResponseProcessor(McoDeviceResponse mcoResponse,
                            RequestOperationType operationType) :
                            base(mcoResponse, operationType)
        {
        }

        static protected readonly IEapLogger Log = EapLog.McoTranslationLog;

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Set)
            {
                // Looks up the entry by the fixed name SyslogServer rather than by mcoName; the
                // lines below assume that entry is present.
                var mcoResposne = this.mcoResponse.McoResponses.FirstOrDefault(k => k.Key.Name.Equals("SyslogServer"));
                // The null-conditional only covers a missing ResultDetails collection; a
                // NameValueCollection returns null for an absent key, which the next check
                // handles.
                var fault = mcoResposne.Value.ResultDetails?["FailureDetails"];
                if (fault != null && fault.Contains("BadValue error"))
                {
                    mcoResposne.Value.ResultCode = McoResultCode.Failed;
                    mcoResposne.Value.ResultReason = McoResultReason.ValueNotSupported;
                }
                else if (mcoResposne.Value.ResultReason == McoResultReason.InvalidInput)
                {
                    mcoResposne.Value.ResultCode = McoResultCode.Failed;
                    mcoResposne.Value.ResultReason = McoResultReason.ValueNotSupported;
                    // Replaces any earlier details collection outright instead of adding to it.
                    mcoResposne.Value.ResultDetails = new NameValueCollection { { "FailureDetails", "The device only supports IP addresses for SyslogServer" } };
                    PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3} ", RequestOperationType.Set, mcoName, mcoResposne.Value.ResultCode, mcoResposne.Value.ResultReason));
                }
            }
            // Returns true on every path, whether or not the result was rewritten.
            return true;
        }
    }
}
