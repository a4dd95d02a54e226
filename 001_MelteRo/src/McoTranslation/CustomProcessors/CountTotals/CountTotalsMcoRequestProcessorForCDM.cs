/*
 * For any requested item, adds six count objects from the Cdm family to the outgoing request,
 * looking each one up by its exact name in the list that McoHelper returns. Single throws if a
 * name is missing from that family or appears more than once. Process therefore never returns
 * false: it either returns true or throws. The response processor in the same folder later looks
 * up these same six names.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;
using EapNetworkLib;
using MelteRo;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.CountTotals
{
    public class CountTotalsMcoRequestProcessorForCDM : McoRequestProcessor
    {
        public CountTotalsMcoRequestProcessorForCDM(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            // The mcoName argument is not used, so the six objects are added whichever item
            // triggered the call. Each lookup fetches the family list again.
            var cdmImpressionCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            mcoRequest.AddMco(cdmImpressionCountsMco);

            var cdmSheetCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("TotalSheetCounts"));
            mcoRequest.AddMco(cdmSheetCountsMco);

            var cdmScannerSubunitCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
            mcoRequest.AddMco(cdmScannerSubunitCountsMco);

            var cdmAnalogFaxSubunitCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("TotalAnalogFaxSubunitCounts"));
            mcoRequest.AddMco(cdmAnalogFaxSubunitCountsMco);

            var cdmA4EquivalentImpressionsCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            mcoRequest.AddMco(cdmA4EquivalentImpressionsCountsMco);

            var cdmEngineCycleCountsMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("EngineCycleCounts"));
            mcoRequest.AddMco(cdmEngineCycleCountsMco);
            return true;
        }
    }
}
