/*
 * Request processors that add the one ImpressionsCountsByPrintMode MCO definition to the device
 * request, whatever item name they are given. The first class looks it up in the EnterpriseMfp
 * family and the ForOZ class in the EnterpriseLegacyMfp family.
 */
using System;
using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts
{
    public class TPMicMcoRequestProcessor : McoRequestProcessor
    {
        public TPMicMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Single throws unless exactly one MCO of that name exists in the family, so a missing
            // or duplicated definition fails here rather than adding nothing.
            var TotalETBImageImpressionsMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("ImpressionsCountsByPrintMode"));

            mcoRequest.AddMco(TotalETBImageImpressionsMco);

            return true;
        }
    }

    public class TPMicMcoRequestProcessorForOZ : McoRequestProcessor
    {
        public TPMicMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            var TotalETBImageImpressionsMco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("ImpressionsCountsByPrintMode"));

            mcoRequest.AddMco(TotalETBImageImpressionsMco);

            return true;
        }
    }
}
