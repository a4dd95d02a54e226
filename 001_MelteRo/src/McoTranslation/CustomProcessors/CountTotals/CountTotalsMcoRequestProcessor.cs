using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts;
using McoTranslation.CustomProcessors.TLSFeetAndMeterCount;
using McoTranslation.CustomProcessors.TotalImpressionsCounts;
using McoTranslation.CustomProcessors.TotalLargeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalLargeMcmImpressionsCounts;
using McoTranslation.CustomProcessors.TotalMCMImpressionsCounts;
using McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalScannerSubunitCounts;
using McoTranslation.CustomProcessors.TotalSheetCounts;
using McoTranslation.CustomProcessors.TotalSmallImpressionsCounts;
using McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.CountTotals
{
    /// <summary>
    /// This class extends the McoRequestProcessor class and handles the creation of the MCOs associated
    /// with counts available in the Fleet-Aware family.
    /// </summary>
    public class CountTotalsMcoRequestProcessorForFleetAware : McoRequestProcessor
    {
        /// <summary>
        /// Constructor. 
        /// Initializes the processor with translation objects and the family for which data should be gathered.
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountTotalsMcoRequestProcessorForFleetAware(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// This method adds all of the MCOs for the count totals to the request and then starts the process
        /// of sending those to the device to gather the values from it.
        /// </summary>
        /// <param name="mcoName">The name of the request. This is either "GetData" or "SetData".</param>
        /// <returns>Whether the processing was successful.</returns>
        public override bool Process(string mcoName)
        {
            // -- Add the MCOs -- foach if more than one is used.
            Mco mco = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalPrintModeImpressionsCounts"));
            // Single throws InvalidOperationException if the EnterpriseLegacyMfp list holds no MCO
            // with this name, or more than one. Each name looked up in this file must therefore
            // appear exactly once in the family list it is taken from.
            mcoRequest.AddMco(mco);

            // The sub-processor gets the same request and operation type and runs only after its
            // MCO has been added. Its bool result is not checked, so this method still returns
            // true when the sub-processor reports failure.
            TPMicMcoRequestProcessorForOZ tPMicMcoRequestProcessor = new TPMicMcoRequestProcessorForOZ(mcoRequest, operationType);
            tPMicMcoRequestProcessor.Process(mcoName);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco2 = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalAutoSensePrintModeImpressionsCounts"));
            mcoRequest.AddMco(mco2);

            // The A4-equivalent and total-impressions definitions come from the FleetAwareMfp
            // list. The print-mode, auto-sense, large, small, scanner and engine-cycle definitions
            // come from EnterpriseLegacyMfp, and their sub-processors are the OZ variants.
            Mco mco3 = McoHelper.GetMcos(MCFamily.FleetAwareMfp).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            mcoRequest.AddMco(mco3);

            A4EquivalentImpressionsMcoRequestProcessorForFleetAware a4EquivalentImpressionsMCORequestProcessor = new A4EquivalentImpressionsMcoRequestProcessorForFleetAware(mcoRequest, operationType);
            a4EquivalentImpressionsMCORequestProcessor.Process(mcoName);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco4 = McoHelper.GetMcos(MCFamily.FleetAwareMfp).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            mcoRequest.AddMco(mco4);

            TicMcoRequestProcessorForFleetAware ticMcoRequestProcessor = new TicMcoRequestProcessorForFleetAware(mcoRequest, operationType);
            ticMcoRequestProcessor.Process(mcoName);
            
            // -- Add the MCOs -- foach if more than one is used.
            Mco mco5 = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalLargeImpressionsCounts"));
            mcoRequest.AddMco(mco5);

            TlicMcoRequestProcessorForOZ tlicMcoRequestProcessor = new TlicMcoRequestProcessorForOZ(mcoRequest, operationType);
            tlicMcoRequestProcessor.Process(mcoName);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco6 = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalSmallImpressionsCounts"));
            mcoRequest.AddMco(mco6);

            TsicMcoRequestProcessorForOZ tSicMcoRequestProcessorForDI = new TsicMcoRequestProcessorForOZ(mcoRequest, operationType);
            tSicMcoRequestProcessorForDI.Process(mcoName);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco7 = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
            mcoRequest.AddMco(mco7);

            TsscMcoRequestProcessorForOZ tsscMcoRequestProcessorForOZ = new TsscMcoRequestProcessorForOZ(mcoRequest, operationType);
            tsscMcoRequestProcessorForOZ.Process(mcoName);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco8 = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("EngineCycleCounts"));
            // Engine cycles are only added to the request, and no sub-processor runs for them.
            mcoRequest.AddMco(mco8);

            // The length and area count comes from the AllDevices list. The DI processor requests
            // it the same way, but the DL processor does not request it.
            Mco mco9 = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("TotalLinearAndSquareFeetCount"));
            mcoRequest.AddMco(mco9);

            TLSFeetCountsRequestProcessor tlsFeetCountsRequestProcessor = new TLSFeetCountsRequestProcessor(mcoRequest, operationType);
            tlsFeetCountsRequestProcessor.Process(mcoName);

            // True is returned unconditionally. A failure reaches the caller only as an exception,
            // such as the one Single throws for a missing or duplicated name.
            return true;
        }
    }

    /// <summary>
    /// This class extends the McoRequestProcessor class and handles the creation of the MCOs associated
    /// with counts available in the Distributed -- Ink family.
    /// </summary>
    public class CountTotalsMcoRequestProcessorForDI : McoRequestProcessor
    {
        /// <summary>
        /// Constructor. 
        /// Initializes the processor with translation objects and the family for which data should be gathered.
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountTotalsMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// This method adds all of the MCOs for the count totals to the request and then starts the process
        /// of sending those to the device to gather the values from it.
        /// </summary>
        /// <param name="mcoName">The name of the request. This is either "GetData" or "SetData".</param>
        /// <returns>Whether the processing was successful.</returns>
        public override bool Process(string mcoName)
        {
            // -- Add the MCOs -- foach if more than one is used.
            Mco mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            // In this family TotalImpressionsCounts is only added, with no sub-processor. The
            // Fleet-Aware processor runs one for the same count.
            mcoRequest.AddMco(mco);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco2 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalSmallImpressionsCounts"));
            mcoRequest.AddMco(mco2);

            TsicMcoRequestProcessorForDI tsicMcoRequestProcessor = new TsicMcoRequestProcessorForDI(mcoRequest, operationType);
            tsicMcoRequestProcessor.Process(mcoName);

            Mco mco3 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalLargeImpressionsCounts"));
            mcoRequest.AddMco(mco3);

            TlicMcoRequestProcessorForDI tlicMcoRequestProcessor = new TlicMcoRequestProcessorForDI(mcoRequest, operationType);
            tlicMcoRequestProcessor.Process(mcoName);

            Mco mco4 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalMCMImpressionsCounts"));
            mcoRequest.AddMco(mco4);

            TmcmicRequestProcessorForDI tmcmicRequestProcessor = new TmcmicRequestProcessorForDI(mcoRequest, operationType);
            tmcmicRequestProcessor.Process(mcoName);

            Mco mco5 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalSmallMcmImpressionsCounts"));
            mcoRequest.AddMco(mco5);

            TotalSmallMcmCountsMcoRequestProcessorForDI totalSmallMcmCountsMcoRequestProcessor = new TotalSmallMcmCountsMcoRequestProcessorForDI(mcoRequest, operationType);
            totalSmallMcmCountsMcoRequestProcessor.Process(mcoName);
          
            Mco mco6 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalLargeMcmImpressionsCounts"));
            mcoRequest.AddMco(mco6);

            TotalLargeMcmCountsMcoRequestProcessorForDI totalLargeMcmCountsMcoRequestProcessor = new TotalLargeMcmCountsMcoRequestProcessorForDI(mcoRequest, operationType);
            totalLargeMcmCountsMcoRequestProcessor.Process(mcoName);

            Mco mco7 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalSheetCounts"));
            mcoRequest.AddMco(mco7);

            // Sheet counts get a DI sub-processor here, while the DL processor adds
            // TotalSheetCounts without one.
            TscMcoRequestProcessorForDI tscMcoRequestProcessorForDI = new TscMcoRequestProcessorForDI(McoRequest, operationType);
            tscMcoRequestProcessorForDI.Process(mcoName);

            // Scanner counts are not gathered for print-only devices
            if (mcoRequest.MCInfo == null || mcoRequest.MCInfo.Type != MCType.Printer) 
            {
                // A null MCInfo counts as not a printer, so scanner and fax totals are still
                // requested when the machine type is unknown. Only a device reported as
                // MCType.Printer skips them.
                Mco mco8 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
                mcoRequest.AddMco(mco8);

                Mco mco9 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("TotalAnalogFaxSubunitCounts"));
                mcoRequest.AddMco(mco9);
            }

            // From here on, MCOs are added for every machine type, including print-only devices.
            Mco mco10 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            mcoRequest.AddMco(mco10);

            Mco mco11 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("MCMA4EquivalentImpressionsCounts"));
            mcoRequest.AddMco(mco11);

            Mco mco12 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp).Single(m => m.Name.Equals("EngineCycleCounts"));
            mcoRequest.AddMco(mco12);

            Mco mco13 = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("TotalLinearAndSquareFeetCount"));
            mcoRequest.AddMco(mco13);

            TLSFeetCountsRequestProcessor tlsFeetCountsRequestProcessor = new TLSFeetCountsRequestProcessor(mcoRequest, operationType);
            tlsFeetCountsRequestProcessor.Process(mcoName);

            return true;
        }
    }

    /// <summary>
    /// This class extends the McoRequestProcessor class and handles the creation of the MCOs associated
    /// with counts available in the Distributed -- Laser family.
    /// </summary>
    public class CountTotalsMcoRequestProcessorForDL : McoRequestProcessor
    {
        /// <summary>
        /// Constructor. 
        /// Initializes the processor with translation objects and the family for which data should be gathered.
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public CountTotalsMcoRequestProcessorForDL(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// This method adds all of the MCOs for the count totals to the request and then starts the process
        /// of sending those to the device to gather the values from it.
        /// </summary>
        /// <param name="mcoName">The name of the request. This is either "GetData" or "SetData".</param>
        /// <returns>Whether the processing was successful.</returns>
        public override bool Process(string mcoName)
        {
            // -- Add the MCOs -- foach if more than one is used.
            Mco mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("TotalImpressionsCounts"));
            // For this family the method adds six MCOs and runs no sub-processors.
            mcoRequest.AddMco(mco);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco2 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("TotalSheetCounts"));
            mcoRequest.AddMco(mco2);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco3 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("TotalScannerSubunitCounts"));
            // No MCInfo or machine-type check is made in this family. Scanner and fax totals are
            // requested from every DL device, print-only ones included.
            mcoRequest.AddMco(mco3);

            // -- Add the MCOs -- foach if more than one is used.
            Mco mco4 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("TotalAnalogFaxSubunitCounts"));
            mcoRequest.AddMco(mco4);

            Mco mco5 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("A4EquivalentImpressionsCounts"));
            mcoRequest.AddMco(mco5);

            Mco mco6 = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).Single(m => m.Name.Equals("EngineCycleCounts"));
            mcoRequest.AddMco(mco6);

            // True is returned unconditionally. Only an exception from Single or AddMco signals a
            // failure.
            return true;
        }
    }
}
