/*
 * On Get requests, adds the ScanToSharePointResourceURI Mco from the DistributedEnterpriseInkMfp
 * family list to the device request. ScanToSharePointResponseProcessor later reads that Mco by the
 * same name, splits its value to fill the ScanToSharePoint entries, and removes it. Other
 * operation types leave the request unchanged.
 */
using System;
using System.Linq;
using System.Web;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.ScanToSharePoint
{
    public class ScanToSharePointRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToSharePointRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        { }
        public override bool Process(string mcoName)
        {
            if (operationType == MelteRo.RequestOperationType.Get)
            {
                // A failed lookup or AddMco is logged and swallowed, and Process returns true
                // either way.
                try
                {
                    Mco scanToSharePointResourceURIMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(m => m.Name.Equals("ScanToSharePointResourceURI"));
                    McoRequest.AddMco(scanToSharePointResourceURIMco);
                }
                catch (Exception exception)
                {
                    Log.Error("Error Occured in ScanToSharePointRequestProcessor: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                }
            }
            return true;
        }
    }
}
