/*
 * Guards and completes a manual-feed request. Process logs an error and returns false unless the
 * request carries a ManualFeedPrompt or ManualFeedMode item. On a Set without an InputBin item, an
 * InputBin entry from the DistributedEnterpriseInkMfp catalogue is added with the value "Tray1".
 * The response processor in the same namespace removes InputBin from Set responses.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.ManualFeed
{
    /// <summary>
    /// MCM Custom Request Processor Class
    /// </summary>
    internal class MFMcoRequestProcessorForDI : McoRequestProcessor
    {
        /// <summary>
        /// Log object
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// MFMcoRequestProcessorForDI Constructor
        /// </summary>
        /// <param name="mcoRequest">MCO Request</param>
        /// <param name="operationType">Request Operation Type</param>
        public MFMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (!mcoRequest.Mcos.Any(a => a.Name.Equals("ManualFeedPrompt") || a.Name.Equals("ManualFeedMode")))
            {
                MFMcoRequestProcessorForDI.Log.Error("Could not find ManualFeedPrompt/ManualFeedMode Mco in request object");
                return false;
            }

            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // An InputBin the caller already supplied is kept as is, so the "Tray1" default
                // applies only when none was given.
                if (!mcoRequest.Mcos.Any(a => a.Name.Equals("InputBin")))
                {
                    Mco Inputbin = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(a => a.Name.Equals("InputBin"));
                    Inputbin.Value = "Tray1";
                    mcoRequest.AddMco(Inputbin);
                }
            }
            return true;
        }
    }
}
