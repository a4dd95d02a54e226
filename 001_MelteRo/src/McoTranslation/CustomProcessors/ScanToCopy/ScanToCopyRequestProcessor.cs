/*
 * On a Get operation, adds the family's "ScanToCopyResourceURI" Mco to the outgoing request so the
 * device is also asked for it; requests with any other operation type pass through unchanged.
 */
using System;
using System.Linq;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.ScanToCopy
{
    public class ScanToCopyRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ScanToCopyRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        { }

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Get)
            {
                try
                {
                    // FirstOrDefault yields null when the DistributedEnterpriseInkMfp family has
                    // no Mco of that name, and that result is handed to AddMco as it is.
                    var propmcoToAdd = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(m => m.Name.Equals("ScanToCopyResourceURI"));
                    this.McoRequest.AddMco(propmcoToAdd);
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so the request goes on without the
                    // extra Mco.
                    Log.Error("Error Occured in ScanToCopyRequestProcessor: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                }

            }
            // Reports true for every operation type, including after a logged failure.
            return true;
        }


    }
}
