/*
 * Rewrites the outcome of a Set of the fax receive Mco when the device rejects the analog fax
 * country. The response's reason becomes InvalidInput, a ResultReason detail explains it, and the
 * change is written to the pipeline log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using McoTranslation.Utility;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoCommonLib;
using log4net.Core;

namespace McoTranslation.CustomProcessors.FaxReceiveEnable
{
    public class FaxReceiveEnabledResponseProcessor : McoResponseProcessor
    {
        protected new static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;

        public FaxReceiveEnabledResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    KeyValuePair<Mco, McoResponseResult> mcoResponses = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));
                    // The null-conditional only covers a missing ResultDetails; when no response
                    // matches mcoName, the pair's Value is null and the resulting exception is
                    // caught below.
                    string failureDetails = mcoResponses.Value.ResultDetails?["FailureDetails"];
                    if (failureDetails != null && failureDetails.Contains("The value set for 'AnalogFaxCountry' is invalid."))
                    {
                        // Only the reason is changed; ResultCode stays as the device reported it.
                        mcoResponses.Value.ResultReason = McoResultReason.InvalidInput;
                        mcoResponses.Value.ResultDetails.Add("ResultReason", "The default value set for AnalogFaxCounty US is not supported on device");
                        PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3}",
                        RequestOperationType.Set, mcoName, mcoResponses.Value.ResultCode, mcoResponses.Value.ResultReason));
                        PipelineLog.Debug("The reason of InvalidInput: " + mcoName + " is not supported");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during the lookup or update is logged and reported to the caller
                // as a false return, while every other path returns true.
                Log.Debug(String.Format("Current device configuration does not support this\u00A0item. exception = {0}", e));
                return false;
            }
            
            return true;
        }
    }
}
