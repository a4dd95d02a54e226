/*
 * Gathers a device response's separate count totals into the child list of one parent item.
 * ProcessCountTotals handles each total in turn. It runs the StringToDouble processor on that
 * total and, for most totals, a dedicated processor as well. It then reads the resulting top-level
 * entry back by name, copies its value into the parent's list through ValidateMcoAssignValue, and
 * hands the standalone entry to RemoveMcoResponse. Every processor works on the same
 * McoDeviceResponse, so each step sees what earlier steps left there and the order of steps
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.MCMA4EquivalentImpressionsCounts;
using McoTranslation.CustomProcessors.TLSFeetAndMeterCount;
using McoTranslation.CustomProcessors.TotalLargeImpressionsCounts;
using McoTranslation.CustomProcessors.TotalLargeMcmImpressionsCounts;
using McoTranslation.CustomProcessors.TotalMCMImpressionsCounts;
using McoTranslation.CustomProcessors.TotalSheetCounts;
using McoTranslation.CustomProcessors.TotalSmallImpressionsCounts;
using McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.CountTotals
{
    /// <summary>
    /// Class for McoResponseProcessor
    /// Calls all McoResponseProcessors for CountTotals
    /// </summary>
    public class CountTotalsMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Only passes the response and operation type to the base; the same pair is handed to
        /// every sub-processor created in ProcessCountTotals.
        /// </summary>
        public CountTotalsMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }


        /// <summary>
        /// Returns true when no step throws, which does not mean any total was found. Any exception
        /// ends the remaining steps, is logged and becomes false. This includes exceptions from a
        /// nested processor and from SingleOrDefault meeting two items of the same name.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {

                ProcessCountTotals(mcoName);

                return true;
            }
            catch (Exception ex)
            {
                // ResolvedDeviceInformation may be null; the null-conditional access then adds an
                // empty string after model= and serial=, so building the message does not itself
                // throw.
                EapLog.McoTranslationLog.Error(
                    "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                    ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name +
                    ", exception message=" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Does nothing when no key carries mcoName; SingleOrDefault throws if two keys share that
        /// name, and Process catches that.
        /// </summary>
        private void ProcessCountTotals(string mcoName)
        {
            Mco mcoForCountTotals = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName));

            if (mcoForCountTotals != null)
            {
                // The parent's value is expected to be the child list. If it is anything else,
                // mcosList is null and ValidateMcoAssignValue drops every total without error,
                // while the standalone entries are still handed to RemoveMcoResponse.
                var mcosList = mcoForCountTotals.Value as List<Mco>;

                var sToDouble = new StringToDoubleMcoResponseProcessor(mcoResponse, operationType);

                // The media-size entry and its result are captured before any step runs so they
                // can be re-added ahead of the small and the large MCM steps below.
                Mco mcoImpMediaSize = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");
                Mco keyForMcoImp = mcoImpMediaSize;
                // Left null when the key is absent, and that null later skips both re-adds.
                McoResponseResult mcoResultImpMedia =
                    mcoImpMediaSize == null
                        ? null
                        : mcoResponse.McoResponses[keyForMcoImp];

                //TotalImpressionsCounts
                sToDouble.Process("TotalImpressionsCounts");
                // TotalImpressionsCounts gets only the StringToDouble pass, with no dedicated
                // processor.
                Mco mcoResponseForTic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalImpressionsCounts");

                if (mcoResponseForTic != null)
                {
                    ValidateMcoAssignValue("TotalImpressionsCounts", ref mcosList, mcoResponseForTic);
                }

                // The standalone entry is handed to RemoveMcoResponse once its value sits in the
                // parent's list; every later step repeats this look-up, copy and hand-off pattern.
                mcoResponse.RemoveMcoResponse(mcoResponseForTic);

                //TotalSmallImpressionsCounts
                sToDouble.Process("TotalSmallImpressionsCounts");

                // The dedicated processor works on the shared response and returns only a bool, so
                // its result is read back by name from the response afterwards.
                var tsic = new TotalSmallImpressionsCounts.TsicMcoResponseProcessorForDI(mcoResponse,
                    operationType);
                tsic.Process("TotalSmallImpressionsCounts");

                Mco mcoResponseForTsic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalSmallImpressionsCounts");

                if (mcoResponseForTsic != null)
                {
                    ValidateMcoAssignValue("TotalSmallImpressionsCounts", ref mcosList, mcoResponseForTsic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTsic);

                //TotalLargeImpressionsCounts
                sToDouble.Process("TotalLargeImpressionsCounts");

                var tlic = new TotalLargeImpressionsCounts.TlicMcoResponseProcessorForDI(mcoResponse,
                    operationType);
                tlic.Process("TotalLargeImpressionsCounts");

                Mco mcoResponseForTlic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalLargeImpressionsCounts");

                if (mcoResponseForTlic != null)
                {
                    ValidateMcoAssignValue("TotalLargeImpressionsCounts", ref mcosList, mcoResponseForTlic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTlic);

                //TotalMCMImpressionsCounts
                sToDouble.Process("TotalMCMImpressionsCounts");

                // Runs before the media-size entry is re-added below, so this step only sees it if
                // it is still present from the start.
                var t = new TotalMCMImpressionsCounts.TmcmicResponseProcessorForDI(mcoResponse,
                    operationType);
                t.Process("TotalMCMImpressionsCounts");

                Mco mcoResponseForTmmic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalMCMImpressionsCounts");

                if (mcoResponseForTmmic != null)
                {
                    ValidateMcoAssignValue("TotalMCMImpressionsCounts", ref mcosList, mcoResponseForTmmic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTmmic);

                //TotalSmallMcmImpressionsCounts
                //adding McmMediaSizeImpMCO response back as for TS,TL media size is used
                if (keyForMcoImp != null && mcoResultImpMedia != null)
                    mcoResponse.AddMcoResponse(keyForMcoImp, mcoResultImpMedia);
                // The captured media-size entry has just been re-added if the device sent one, so
                // the small MCM processor can read it; otherwise this step runs without it.
                sToDouble.Process("TotalSmallMcmImpressionsCounts");


                var tsmc = new TotalSmallMcmImpressionsCounts.TotalSmallMcmCountsMcoResponseProcessorForDI(
                    mcoResponse, operationType);
                tsmc.Process("TotalSmallMcmImpressionsCounts");

                Mco mcoResponseForTsmic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalSmallMcmImpressionsCounts");

                if (mcoResponseForTsmic != null)
                {
                    ValidateMcoAssignValue("TotalSmallMcmImpressionsCounts", ref mcosList, mcoResponseForTsmic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTsmic);
                // Whatever media-size entry is present after the small MCM step is handed to
                // RemoveMcoResponse, so the large MCM step is given the captured result again by
                // the re-add below.
                Mco mcoImpMediaSize2 = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");
                mcoResponse.RemoveMcoResponse(mcoImpMediaSize2);

                //TotalLargeMcmImpressionsCounts
                //adding McmMediaSizeImpMCO response back as for TS,TL media size is used

                if (keyForMcoImp != null && mcoResultImpMedia != null)
                    mcoResponse.AddMcoResponse(keyForMcoImp, mcoResultImpMedia);
                sToDouble.Process("TotalLargeMcmImpressionsCounts");


                var tlmc = new TotalLargeMcmImpressionsCounts.TotalLargeMcmCountsMcoResponseProcessorForDI(
                    mcoResponse, operationType);
                tlmc.Process("TotalLargeMcmImpressionsCounts");

                Mco mcoResponseForTlmic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "TotalLargeMcmImpressionsCounts");

                if (mcoResponseForTlmic != null)
                {
                    ValidateMcoAssignValue("TotalLargeMcmImpressionsCounts", ref mcosList, mcoResponseForTlmic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTlmic);

                // After both MCM steps, any media-size entry still present is handed to
                // RemoveMcoResponse as well.
                Mco mcoImpMediaSize3 = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");
                mcoResponse.RemoveMcoResponse(mcoImpMediaSize3);


                //TotalSheetCounts
                sToDouble.Process("TotalSheetCounts");

                // TotalSheetCounts gets its own processor after the StringToDouble pass.
                var tsc = new TotalSheetCounts.TscMcoResponseProcessorForDI(mcoResponse, operationType);
                tsc.Process("TotalSheetCounts");

                Mco mcoResponseForTsc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSheetCounts");

                if (mcoResponseForTsc != null)
                {
                    ValidateMcoAssignValue("TotalSheetCounts", ref mcosList, mcoResponseForTsc);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForTsc);

                // As per DCE-6240, Not supported for NU
                if (mcoResponse.MCInfo == null || mcoResponse.MCInfo.Type != MCType.Printer)
                {
                    //TotalScannerSubunitCounts
                    sToDouble.Process("TotalScannerSubunitCounts");

                    // These subunit totals are handled only when MCInfo is missing or its type is
                    // not Printer. For a Printer they get no StringToDouble pass and are not
                    // copied or handed to RemoveMcoResponse.
                    Mco mcoResponseForTssc = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                        r.Name == "TotalScannerSubunitCounts");

                    if (mcoResponseForTssc != null)
                    {
                        ValidateMcoAssignValue("TotalScannerSubunitCounts", ref mcosList, mcoResponseForTssc);
                    }

                    mcoResponse.RemoveMcoResponse(mcoResponseForTssc);

                    //TotalAnalogFaxSubunitCounts
                    sToDouble.Process("TotalAnalogFaxSubunitCounts");

                    Mco mcoResponseForTafsc = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                        r.Name == "TotalAnalogFaxSubunitCounts");

                    if (mcoResponseForTafsc != null)
                    {
                        ValidateMcoAssignValue("TotalAnalogFaxSubunitCounts", ref mcosList, mcoResponseForTafsc);
                    }

                    mcoResponse.RemoveMcoResponse(mcoResponseForTafsc);
                }

                //A4EquivalentImpressionsCounts
                sToDouble.Process("A4EquivalentImpressionsCounts");

                // A4EquivalentImpressionsCounts, like EngineCycleCounts below, gets only the
                // StringToDouble pass.
                Mco mcoResponseFora4Ic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "A4EquivalentImpressionsCounts");

                if (mcoResponseFora4Ic != null)
                {
                    ValidateMcoAssignValue("A4EquivalentImpressionsCounts", ref mcosList, mcoResponseFora4Ic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseFora4Ic);

                //MCMA4EquivalentImpressionsCounts
                sToDouble.Process("MCMA4EquivalentImpressionsCounts");

                // The MCM A4 total gets its own processor after the StringToDouble pass.
                var m = new McmA4EicMcoResponseProcessorForDI(mcoResponse, operationType);
                m.Process("MCMA4EquivalentImpressionsCounts");

                Mco mcoResponseFormA4Ic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "MCMA4EquivalentImpressionsCounts");

                if (mcoResponseFormA4Ic != null)
                {
                    ValidateMcoAssignValue("MCMA4EquivalentImpressionsCounts", ref mcosList, mcoResponseFormA4Ic);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseFormA4Ic);

                //EngineCycleCounts
                sToDouble.Process("EngineCycleCounts");

                Mco mcoResponseForEcc = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                    r.Name == "EngineCycleCounts");

                if (mcoResponseForEcc != null)
                {
                    ValidateMcoAssignValue("EngineCycleCounts", ref mcosList, mcoResponseForEcc);
                }

                mcoResponse.RemoveMcoResponse(mcoResponseForEcc);

                //TotalLinearAndSquareFeetCount
                sToDouble.Process("TotalLinearAndSquareFeetCount");

                var tlsfc = new TLSFeetAndMeterCount.TLSFeetCountsResponseProcessor(mcoResponse,
                    operationType);
                // The feet-and-meter processor is driven by the first key named LinearProductCount
                // or LinearPrinterCounts, not by the total's own name. When neither is present,
                // the whole block is skipped and no TotalLinearAndSquareFeetCount is copied,
                // although its StringToDouble pass above has already run.
                Mco mcoLFCToUseForNLFC =
                    mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                        r.Name == ("LinearProductCount") || r.Name == ("LinearPrinterCounts"));
                if (mcoLFCToUseForNLFC != null)
                {
                    var lfcMcoName = mcoLFCToUseForNLFC.Name;
                    tlsfc.Process(lfcMcoName);

                    // The total is read back under its own name after the processor ran on the
                    // linear count item.
                    Mco mcoResponseForTlsfc = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                        r.Name == "TotalLinearAndSquareFeetCount");

                    if (mcoResponseForTlsfc != null)
                    {
                        ValidateMcoAssignValue("TotalLinearAndSquareFeetCount", ref mcosList, mcoResponseForTlsfc);
                    }

                    mcoResponse.RemoveMcoResponse(mcoResponseForTlsfc);
                }
            }
        }

        /// <summary>
        /// Writes one total into the parent's child list. A child already carrying mcoName has its
        /// Value overwritten; otherwise a new Simple child is appended, and a null list makes the
        /// call do nothing. For example, if the list holds TotalSheetCounts=10 and the response
        /// gives 12, that child becomes 12; if the list has no such child, a new
        /// TotalSheetCounts=12 is appended. Names must be unique in the list, because
        /// SingleOrDefault throws on two matches.
        /// </summary>
        private static void ValidateMcoAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            if (subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName)) != null)
            {
                Mco subMco = subMcos.SingleOrDefault(r => r.Name.Equals(mcoName));

                if (subMco != null)
                {
                    subMco.Value = subMcoValue.Value;
                }
            }
            else
            {
                if (subMcos == null)
                {
                    return;
                }

                // After an append, every child still lacking Metadata gets it, not only the new
                // one; this pass does not run when an existing child is only overwritten.
                subMcos.Add(new Mco(mcoName, subMcoValue.Value,
                    McoType.Simple));
                //SKY-4208,add metadata for the mco which will be added here for DI
                foreach (var mco in subMcos )
                {
                    if(mco.Metadata== null)
                    {
                        mco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(mco);
                    }
                }
            }
        }
    }
}
