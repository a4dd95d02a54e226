/*
 * Builds a counter-totals request for one of two device families by adding a fixed sequence of
 * named MCO entries to a single shared McoDeviceRequest. Each step looks up an MCO by exact name
 * in that family's catalog, adds it to McoRequest, and for some entries at once runs a matching
 * processor on the same request, operation type and mcoName. Because those processors share
 * McoRequest, each sees every MCO added before it, so the order of steps matters. A name that
 * matches zero or several catalog entries makes Single throw, which stops the remaining additions.
 */
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts;
using McoTranslation.CustomProcessors.TotalAutoSensePrintModeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalImpressionsCounts;
using McoTranslation.CustomProcessors.TotalLargeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalMCMImpressionsCounts;
using McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalScannerSubunitCounts;
using McoTranslation.CustomProcessors.TotalSheetCounts;
using McoTranslation.CustomProcessors.TotalSmallImpressionsCounts;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.CountTotals
{
    /// <summary>
    /// Request processor for the EnterpriseMfp family; it adds impression, sheet, subunit,
    /// A4-equivalent, print-mode, service and engine-cycle totals.
    /// </summary>
    public class CountTotalsMcoRequestProcessorForEN : McoRequestProcessor
    {
        public CountTotalsMcoRequestProcessorForEN(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// mcoName is not used for lookups here; it is only forwarded to each processor it runs.
        /// </summary>
        public override bool Process(string mcoName)
        {
            // The catalog is fetched again for every entry, and Single requires exactly one MCO
            // with this name, otherwise InvalidOperationException is thrown.
            Mco mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TicMcoRequestProcessor(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalSmallImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            // Runs right after its own MCO is added, so that entry is already in McoRequest when
            // this processor works on it.
            new TsicMcoRequestProcessorForEN(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalLargeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TlicMcoRequestProcessorForEN(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalMCMImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TmcmicRequestProcessorForEN(McoRequest, operationType).Process(mcoName);

            // The small and large MCM totals are added with no processor of their own, unlike the
            // MCM impressions entry before them.
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalSmallMcmImpressionsCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalLargeMcmImpressionsCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalSheetCounts"));
            McoRequest.AddMco(mcoItem);
            new TscMcoRequestProcessor(McoRequest, operationType).Process(mcoName);

            // Only a device known to be a printer skips these four groups; when MCInfo is null
            // they are still requested.
            if( ( McoRequest.MCInfo == null ) || ( McoRequest.MCInfo.Type != MCType.Printer ) )
            {
                // Subunit entries are added only when the check above passes; of the four, only
                // scanner subunits has a processor in the OZ variant, and none is run here.
                mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
                McoRequest.AddMco(mcoItem);

                mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalAnalogFaxSubunitCounts"));
                McoRequest.AddMco(mcoItem);

                mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalEmailSubunitCounts"));
                McoRequest.AddMco(mcoItem);

                mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalExternalFolderSubunitCounts"));
                McoRequest.AddMco(mcoItem);
            }

            // In this family both A4-equivalent entries are added without a processor, whereas the
            // OZ variant runs one for A4EquivalentImpressionsCounts.
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("MCMA4EquivalentImpressionsCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalPrintModeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TPMicMcoRequestProcessor(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("TotalAutoSensePrintModeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TaspmicMcoRequestProcessor(McoRequest, operationType).Process(mcoName);

            // Service and engine-cycle totals are added last and without processors, so no
            // processor runs after them.
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("ServiceCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseMfp).Single(m => m.Name.Equals("EngineCycleCounts"));
            McoRequest.AddMco(mcoItem);

            // The result is true whenever every lookup succeeds; the processors' return values are
            // not used.
            return true;
        }
    }

    /// <summary>
    /// Request processor for the EnterpriseLegacyMfp family, with a shorter list in a different
    /// order: print-mode entries come first and there are no MCM, sheet, service or extra subunit
    /// totals.
    /// </summary>
    public class CountTotalsMcoRequestProcessorForOZ : McoRequestProcessor
    {
        public CountTotalsMcoRequestProcessorForOZ(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // Names are looked up in the legacy catalog, so each name must appear there exactly
            // once, whatever the EnterpriseMfp catalog holds.
            Mco mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalPrintModeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TPMicMcoRequestProcessorForOZ(McoRequest, operationType).Process(mcoName);

            // Auto-sense print-mode totals get no processor in this family, unlike the EN variant.
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalAutoSensePrintModeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new A4EquivalentImpressionsMcoRequestProcessor(McoRequest, operationType).Process(mcoName);
            
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TicMcoRequestProcessorForOZ(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalLargeImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TlicMcoRequestProcessorForOZ(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalSmallImpressionsCounts"));
            McoRequest.AddMco(mcoItem);
            new TsicMcoRequestProcessorForOZ(McoRequest, operationType).Process(mcoName);
            
            // Scanner subunit counts are added without checking MCInfo, so printers in this family
            // request them as well.
            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
            McoRequest.AddMco(mcoItem);
            new TsscMcoRequestProcessorForOZ(McoRequest, operationType).Process(mcoName);

            mcoItem = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("EngineCycleCounts"));
            McoRequest.AddMco(mcoItem);

            // As in the EN variant, true is returned once all additions finish, independent of the
            // processors' results.
            return true;
        }
    }
}
