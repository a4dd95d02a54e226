/*
 * On Get requests, adds the ScanToUsbResourceURI Mco from the DistributedEnterpriseInkMfp family
 * list to the device request. ScanToUSBResponseProcessor looks up that same name in the response,
 * splits its value into per-destination settings, and then removes it. Other operation types pass
 * through unchanged.
 */
using System;
using System.Linq;
using System.Web;
using EapNetworkLib;
using MelteRo;
using McoTranslation.Utility;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.ScanToUsb
{
    /// <summary>
    /// Request processor which adds McoResourceURI in request if Operationtype is walkup.
    /// </summary>
    public class ScanToUSBRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public ScanToUSBRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        { }
        public override bool Process(string mcoName)
        {
            if (operationType == MelteRo.RequestOperationType.Get)
            {
                try
                {
                    // If no Mco has that name, FirstOrDefault gives null. Exceptions from the
                    // lookup or from AddMco are logged only, and true is still returned.
                    Mco scanToUsbResourceURIMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).FirstOrDefault(m => m.Name.Equals("ScanToUsbResourceURI"));
                    McoRequest.AddMco(scanToUsbResourceURIMco);
                }
                catch (Exception exception)
                {
                    Log.Error("Error Occured in ScanToUSBRequestProcessor: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                }
            }
            return true;
        }
    }
}
