/*
 * Builds the device request for DistributedEnterpriseInkMfp devices by looking up the
 * ImpressionsCountsByMediaSize item in that family's catalogue and adding it to the shared
 * request.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalLargeImpressionsCounts
{
    public class TlicMcoRequestProcessorForDI : McoRequestProcessor
    {
        public TlicMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // Single throws if the catalogue has no item of this name, or more than one. The
            // mcoName argument is not read, so this item is added whatever was asked for.
            Mco mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            mcoRequest.AddMco(mco);
            return true;
        }
    }
}
