/*
 * Checks a device request for an AutomaticUpdate item and, on a Set, may append an AutomaticCheck
 * item to it. Process logs an error and returns false when no AutomaticUpdate item is present. The
 * appended entry comes from the DistributedEnterpriseInkMfp catalogue and is given the value
 * "enabled". The response processor in the same namespace removes AutomaticCheck from Set
 * responses.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.FirmwareUpdate
{
    /// <summary>
    /// MCM Custom Request Processor Class
    /// </summary>
    internal class FirmwareUpdateRequestProcessorForDI : McoRequestProcessor
    {
        /// <summary>
        /// Log object
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// FirmwareUpdateRequestProcessorForDI Constructor
        /// </summary>
        /// <param name="mcoRequest">MCO Request</param>
        /// <param name="operationType">Request Operation Type</param>
        public FirmwareUpdateRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (!mcoRequest.Mcos.Any(a => a.Name.Equals("AutomaticUpdate")))
            {
                FirmwareUpdateRequestProcessorForDI.Log.Error("Could not find  Mco in request object");
                return false;
            }

            // Other operation types return true with the request unchanged.
            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // Only the first item in the request is tested. A boolean true renders as "True",
                // while false or any other text appends nothing.
                if (McoRequest.mcos.ElementAt(0).Value.ToString() == "True")
                {
                    Mco AutomaticCheckMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(a => a.Name.Equals("AutomaticCheck"));
                    AutomaticCheckMco.Value = "enabled";
                    mcoRequest.AddMco(AutomaticCheckMco);
                }
            }

            return true;
        }
    }
}
