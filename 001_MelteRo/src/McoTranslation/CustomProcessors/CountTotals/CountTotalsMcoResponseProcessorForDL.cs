/*
 * Gathers a fixed set of count totals from a device response into the child list of one parent
 * item. ProcessCountTotals runs the StringToDouble processor on each total, and for
 * TotalImpressionsCounts a dedicated processor as well. It then reads the entry back by name,
 * copies its value into the parent's list with ValidateMcoAssignValue, and hands the standalone
 * entry to RemoveMcoResponse. All processors share one McoDeviceResponse, so the order of steps
 * decides what each one sees. Process turns any exception into a logged error and a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.MCMA4EquivalentImpressionsCounts;
using McoTranslation.CustomProcessors.TLSFeetAndMeterCount;
using McoTranslation.CustomProcessors.TotalImpressionsCounts;
using McoTranslation.CustomProcessors.TotalSheetCounts;
using MelteRo;
using McoTranslation.Message;
using EapNetworkLib;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;

namespace McoTranslation.CustomProcessors.CountTotals
{
    /// <summary>
    /// Class for McoResponseProcessor
    /// Calls all McoResponseProcessors for CountTotals
    /// </summary>
    public class CountTotalsMcoResponseProcessorForDL : McoResponseProcessor
    {
        /// <summary>
        /// Only passes the response and operation type to the base; every sub-processor below is
        /// built from the same pair.
        /// </summary>
        public CountTotalsMcoResponseProcessorForDL(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }


        /// <summary>
        /// True only means no step threw; an exception stops the remaining steps and is logged with
        /// device model, serial, processor type and item before false is returned.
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
                EapLog.McoTranslationLog.Error(
                    "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName +
                    ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name +
                    ", exception message=" + ex.Message);
                return false;
            }
        }


        private void ProcessCountTotals(string mcoName)
        {
            Mco mcoForCountTotals = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName));

            // A missing parent leaves mcoForCountTotals null, so reading its Value throws and
            // Process logs and returns false. A parent whose value is not a List<Mco> gives a null
            // list, and every total is then dropped without error.
            var mcosList = mcoForCountTotals.Value as List<Mco>;

            var sToDouble = new StringToDoubleMcoResponseProcessor(mcoResponse, operationType);
            
            //TotalImpressionsCounts
            sToDouble.Process("TotalImpressionsCounts");

            // TotalImpressionsCounts is the only total here with its own processor; the totals
            // below get only the StringToDouble pass.
            var tic = new TotalImpressionsCounts.TicMcoResponseProcessor(mcoResponse, operationType);
            tic.Process("TotalImpressionsCounts");

            Mco mcoResponseForTic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                r.Name == "TotalImpressionsCounts");

            if (mcoResponseForTic != null)
            {
                ValidateMcoAssignValue("TotalImpressionsCounts", ref mcosList, mcoResponseForTic);
            }

            // The standalone entry is handed to RemoveMcoResponse after its value has been copied
            // into the parent's list; each later step repeats this pattern.
            mcoResponse.RemoveMcoResponse(mcoResponseForTic);

            //TotalSheetCounts
            sToDouble.Process("TotalSheetCounts");

            Mco mcoResponseForTsc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSheetCounts");

            if (mcoResponseForTsc != null)
            {
                ValidateMcoAssignValue("TotalSheetCounts", ref mcosList, mcoResponseForTsc);
            }

            mcoResponse.RemoveMcoResponse(mcoResponseForTsc);

            //TotalScannerSubunitCounts
            sToDouble.Process("TotalScannerSubunitCounts");

            // Scanner and fax subunit totals are gathered for every device type in this variant.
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

            //A4EquivalentImpressionsCounts
            sToDouble.Process("A4EquivalentImpressionsCounts");

            Mco mcoResponseFora4Ic = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                r.Name == "A4EquivalentImpressionsCounts");

            if (mcoResponseFora4Ic != null)
            {
                ValidateMcoAssignValue("A4EquivalentImpressionsCounts", ref mcosList, mcoResponseFora4Ic);
            }

            mcoResponse.RemoveMcoResponse(mcoResponseFora4Ic);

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

            // TotalLinearAndSquareFeetCount is read directly under its own name; no linear count
            // item or feet-and-meter processor is involved.
            Mco mcoResponseForTlsfc = mcoResponse.McoResponses.Keys.FirstOrDefault(r =>
                r.Name == "TotalLinearAndSquareFeetCount");

            if (mcoResponseForTlsfc != null)
            {
                ValidateMcoAssignValue("TotalLinearAndSquareFeetCount", ref mcosList, mcoResponseForTlsfc);
            }

            mcoResponse.RemoveMcoResponse(mcoResponseForTlsfc);
        }

        /// <summary>
        /// Overwrites the Value of a uniquely named child or appends a new Simple child, and does
        /// nothing for a null list. For example, with EngineCycleCounts absent from the list and
        /// 500 in the response, a new child EngineCycleCounts=500 is appended. SingleOrDefault
        /// throws if two children share the name.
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

                // Only after an append are all children without Metadata filled in from
                // ReturnMetadata, including ones that were already in the list.
                subMcos.Add(new Mco(mcoName, subMcoValue.Value,
                    McoType.Simple));

                //SKY-4208,add metadata for the mco which will be added here for DL
                foreach (var mco in subMcos)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForMcoSet(mco);
                    }
                }
            }
        }
    }
}
