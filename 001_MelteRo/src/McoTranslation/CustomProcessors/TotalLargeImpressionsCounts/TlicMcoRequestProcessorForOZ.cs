/*
 * Builds the device request for EnterpriseLegacyMfp devices. It first lets the
 * ImpressionsCountsByMediaSize request processor for this family work on the same request and
 * operation type, then adds the catalogued ImpressionsCountsByMediaSize item itself.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;
using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;

namespace McoTranslation.CustomProcessors.TotalLargeImpressionsCounts
{
    public class TlicMcoRequestProcessorForOZ : McoRequestProcessor
    {
        public TlicMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // The lookup runs before the other processor. If the catalogue has zero or several
            // items of this name, Single throws and nothing is added to the request.
            Mco mco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsByMediaSize"));
            IcbmsMcoRequestProcessorForOZ mcoTotalClippedImagesProcessor = new IcbmsMcoRequestProcessorForOZ(mcoRequest, operationType);
            mcoTotalClippedImagesProcessor.Process("ImpressionsCountsByMediaSize");
            mcoRequest.AddMco(mco);
            return true;
        }
    }
}
