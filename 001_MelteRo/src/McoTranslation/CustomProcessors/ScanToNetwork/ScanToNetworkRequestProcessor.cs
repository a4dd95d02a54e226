/*
 * On Get requests, adds the ScanToNetworkResourceURI Mco to the outgoing device request, so the
 * device also reports that resource. The Mco is taken from the DistributedEnterpriseInkMfp family
 * list. Other operation types leave the request unchanged.
 */
using System;
using System.Linq;
using System.Web;
using EapNetworkLib;
using MelteRo;
using McoTranslation.Utility;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.ScanToNetwork
{
    /// <summary>
    /// Request processor which adds McoResourceURI in request if Operationtype is walkup.
    /// </summary>
    public class ScanToNetworkRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToNetworkRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        { }
        public override bool Process(string mcoName)
        {
            if (operationType == MelteRo.RequestOperationType.Get)
            {
                try
                {
                    // FirstOrDefault yields null when the family list has no Mco of that name. Any
                    // exception from the lookup or from AddMco is only logged, and Process still
                    // returns true, so the caller never sees this step fail.
                    Mco scantonetworkResourceURIMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(m => m.Name.Equals("ScanToNetworkResourceURI"));
                    McoRequest.AddMco(scantonetworkResourceURIMco);
                }
                catch (Exception exception)
                {
                    Log.Error("Error Occured in ScanToNetworkRequestProcessor: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                }
            }
            return true;
        }
    }
}
