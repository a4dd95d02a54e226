/*
 * On a Get operation, adds the family's "ScanToEmailResourceURI" Mco to the outgoing request;
 * ScanToEmailResponseProcessor later reads that entry's value from the response and then removes
 * it.
 */
using System;
using System.Linq;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.ScanToEmail
{
    public class ScanToEmailRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public ScanToEmailRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        { }

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Get)
            {
                try
                {
                    // FirstOrDefault yields null when no Mco of the DistributedEnterpriseInkMfp
                    // family has this exact, case-sensitive name.
                    var propmcoToAdd = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(m => m.Name.Equals("ScanToEmailResourceURI"));
                    this.McoRequest.AddMco(propmcoToAdd);
                }
                catch (Exception e)
                {
                    // Logged and swallowed, so the request continues without the URI Mco.
                    Log.Error("Error Occured in ScanToEmailRequestProcessor: exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                }
            }
            // Returns true for every operation type, even after a logged failure.
            return true;
        }
    }
}
