/*
 * Merges separately returned count objects into one requested item of a device response. Process
 * calls ProcessCountTotalsCdm, which finds the response entry named mcoName and treats its Value
 * as a list of sub-objects. For each of six count names, it copies the matching entry's value into
 * that list and then removes the entry from the response. Any exception is logged with model,
 * serial, processor and item, and Process returns false; changes made before the throw stay in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MelteRo;
using EapNetworkLib;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;

namespace McoTranslation.CustomProcessors.CountTotals
{
    public class CountTotalsMcoResponseProcessorForCDM : McoResponseProcessor
    {
        public CountTotalsMcoResponseProcessorForCDM(McoDeviceResponse mcoResponse,
            RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessCountTotalsCdm(mcoName);
                return true;
            }
            catch (Exception e)
            {
                EapLog.McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, processor={GetType().Name}, item={mcoName}, exception={e.GetType().Name}, exception message={e.Message}");
            }
            return false;        
        }

        private void ProcessCountTotalsCdm(string mcoName)
        {
            // SingleOrDefault throws if two keys share the name, and the catch in Process turns
            // that into false. If no key matches, nothing is done, and the six count entries stay
            // in the response as they are.
            var response = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName));
            if (response != default(Mco))
            {
                // The as cast yields null when Value is not a List<Mco>. ValidateMcoAssignValue
                // then changes nothing, but each count entry is still removed from the response
                // below.
                var subMcos = response.Value as List<Mco>;

                var impressionCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalImpressionsCounts");
                if (impressionCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("TotalImpressionsCounts", ref subMcos, impressionCountMco);
                }
                // Removal runs even when the lookup found nothing, so RemoveMcoResponse is then
                // passed the default value. The six blocks do not depend on each other's order.
                mcoResponse.RemoveMcoResponse(impressionCountMco);


                var sheetCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSheetCounts");
                if (sheetCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("TotalSheetCounts", ref subMcos, sheetCountMco);
                }
                mcoResponse.RemoveMcoResponse(sheetCountMco);


                var scannerCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalScannerSubunitCounts");
                if (scannerCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("TotalScannerSubunitCounts", ref subMcos, scannerCountMco);
                }
                mcoResponse.RemoveMcoResponse(scannerCountMco);


                var faxCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalAnalogFaxSubunitCounts");
                if (faxCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("TotalAnalogFaxSubunitCounts", ref subMcos, faxCountMco);
                }
                mcoResponse.RemoveMcoResponse(faxCountMco);


                var a4ImpressionCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "A4EquivalentImpressionsCounts");
                if (a4ImpressionCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("A4EquivalentImpressionsCounts", ref subMcos, a4ImpressionCountMco);
                }
                mcoResponse.RemoveMcoResponse(a4ImpressionCountMco);


                var engineCountMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "EngineCycleCounts");
                if (engineCountMco != default(Mco))
                {
                    ValidateMcoAssignValue("EngineCycleCounts", ref subMcos, engineCountMco);
                }
                mcoResponse.RemoveMcoResponse(engineCountMco);
            }
        }

        /// <summary>
        /// If subMcos already holds one entry named mcoName, its value is overwritten. Otherwise a
        /// new Simple sub-object carrying the value is appended, and every sub-object still lacking
        /// metadata gets it from ReturnMetadata. A null list leaves everything unchanged. Example:
        /// for a list holding only TotalSheetCounts and the name TotalImpressionsCounts, a second
        /// element is appended, and both elements get metadata if they had none. Two entries with
        /// the same name in the list make SingleOrDefault throw.
        /// </summary>
        private static void ValidateMcoAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            if (subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName)) != default(Mco))
            {
                // This repeats the lookup from the condition above; it finds the same entry.
                var mco = subMcos.SingleOrDefault(r => r.Name.Equals(mcoName));
                if (mco != default(Mco))
                {
                    mco.Value = subMcoValue.Value;
                }
            }
            else if (subMcos != null)
            {
                subMcos.Add(new Mco(mcoName, subMcoValue.Value, McoType.Simple));
                foreach (var subMco in subMcos)
                {
                    if (subMco.Metadata == null)
                        subMco.Metadata = ReturnMetadata.GetMetaDataForMcoSet(subMco);
                }
            }
        }
    }

}
