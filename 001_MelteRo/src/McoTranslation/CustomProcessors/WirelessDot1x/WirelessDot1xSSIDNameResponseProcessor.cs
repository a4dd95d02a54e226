/*
 * Turns a Set response for the SSID name Mco into an invalid-input failure when its response key
 * carries an SSIDName parameter, and leaves it unchanged otherwise. The presence of that parameter
 * alone triggers the failure. The change is written to the pipeline log, and the method returns
 * true on every path.
 */
using System;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.WirelessDot1x
{
    /// <summary>
    /// Response processor class for WirelessDot1xSSIDName
    /// </summary>
    public class WirelessDot1xSSIDNameResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        /// <summary>
        /// Constructor creates MCO response processor object for WirelessDot1xSSIDName
        /// </summary>
        public WirelessDot1xSSIDNameResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
            }

        /// <summary>
        /// Process method form response processor class for WirelessDot1xSSIDName
        /// </summary>
        /// <param name="mcoName"></param>
        /// <returns>bool</returns>
        public override bool Process(string mcoName)
        {
            // Get and other operations pass through untouched.
            if (operationType == RequestOperationType.Set)
            {
                var result = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));
                // Only the presence of the key is checked; its value is not read.
                if (result.Key.ParametersDictionary.Keys.Contains("SSIDName"))
                {
                    // Code, reason and a readable detail are written onto the existing result
                    // object rather than through UpdateMcoResponse.
                    result.Value.ResultCode = McoResultCode.Failed;
                    result.Value.ResultReason = McoResultReason.InvalidInput;
                    result.Value.ResultDetails.Add("ResultReason", "The value provided for SSIDName is invalid");
                    PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {result.Value.ResultCode} mcoResultReason = {result.Value.ResultReason}");
                }
            }
                return true;
        }
    }
}
