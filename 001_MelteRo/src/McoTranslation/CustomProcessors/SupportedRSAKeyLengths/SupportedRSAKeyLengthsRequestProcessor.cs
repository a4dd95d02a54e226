/*
 * Checks a SupportedRSAKeyLengths request and, on a Get, adds the MCID Mco from the AllDevices
 * catalog so the response side can derive the key lengths from it. Each failed lookup is logged
 * and returns false.
 */
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.SupportedRSAKeyLengths
{
    internal class SupportedRSAKeyLengthsRequestProcessor : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public SupportedRSAKeyLengthsRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Checked first, so a request without SupportedRSAKeyLengths fails before the catalog
            // is read.
            if (!mcoRequest.Mcos.Any(a => a.Name.Equals("SupportedRSAKeyLengths")))
            {
                Log.Error("Could not find  Mco SupportedRSAKeyLengths in request object");
                return false;
            }

            var mcos = McoHelper.GetMcos(MCFamily.AllDevices);
            if (mcos == null)
            {
                Log.Error("Not able to fetch all Mcos");
                return false;
            }

            var mcoMCID = mcos.FirstOrDefault(a => a.Name.Equals("MCID"));
            if (mcoMCID == null)
            {
                Log.Error("Could not find the Mco MCID");
                return false;
            }

            // A Set passes the same checks but adds nothing, so MCID is requested only for a Get.
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                mcoRequest.AddMco(mcoMCID);
            }

            return true;
        }
    }
}
