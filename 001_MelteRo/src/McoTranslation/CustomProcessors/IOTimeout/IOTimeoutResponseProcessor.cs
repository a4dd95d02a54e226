/*
 * On a Set, rewrites the IOTimeout response when the device rejected the value, so the failure
 * reads as ValueNotSupported with reason InvalidIOTimeoutValue. Other operations pass through
 * untouched, and any exception is logged and reported by returning false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;

namespace McoTranslation.CustomProcessors.IOTimeout
{
    class IOTimeoutResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public IOTimeoutResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if(operationType == RequestOperationType.Set)// SetIOTimeout
                {
                    // The local name shadows the field, hence this.mcoResponse; with no IOTimeout
                    // entry the pair's key is null, the next line throws, and the catch returns
                    // false.
                    var mcoResponse = this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("IOTimeout"));
                    string IOTimeout = mcoResponse.Key.Value?.ToString();
                    string errorDetailsFailureDetails = mcoResponse.Value.ResultDetails?["FailureDetails"];
                    // Either device error text means the requested timeout was rejected; other
                    // failures keep their original reason.
                    if (errorDetailsFailureDetails != null && (errorDetailsFailureDetails.Contains("BadRequest") || errorDetailsFailureDetails.Contains("BadValue")))
                    {
                        mcoResponse.Value.ResultReason = McoResultReason.ValueNotSupported;
                        // Writes into the same details dictionary read above, which cannot be null
                        // on this path.
                        mcoResponse.Value.ResultDetails["ResultReason"] = "InvalidIOTimeoutValue";
                        Log.Debug("The reason of ValueNotSupported : " + IOTimeout + " is not supported");
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Log.Debug(string.Format("Exception caught in IOTimeout response processor: exception {0}", ex));
                return false;
            }
        }
    }
}
