/*
 * Fills the total impressions MCO for FleetAware devices, taking either a lifetime count from the
 * TotalImpressionsCountsHelper response or the device's own sub-counters. Without the helper, the
 * colour counter is dropped when ColourSupport is missing or reads False, and a monochrome value
 * that cannot be parsed is derived as total minus colour. With the helper, its list replaces the
 * requested MCO's value and the helper is removed. The ColourSupport response is removed in both
 * cases, and the three public fields keep the totals read during the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.TotalImpressionsCounts
{
    public class TicMcoResponseProcessorForFleetAware : McoResponseProcessor
    {
        public double totalMonoPage = 0;
        public double totalEnginePage = 0;
        public double totalColorPage = 0;

        public TicMcoResponseProcessorForFleetAware(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessEngineCycleCounts(mcoName);

                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        private void ProcessEngineCycleCounts(string mcoName)
        {

            string colourSupportValue = string.Empty;
            // SingleOrDefault throws if a name appears twice among the response keys; the
            // exception is logged and Process returns false.
            var totalImpressionsMco = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == mcoName);
            var isImpressionsCountsByMediaSizePresent = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == "TotalImpressionsCountsHelper");
            var colorSupport = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ColourSupport");
            if (colorSupport?.Value != null)
            {
                colourSupportValue = colorSupport.Value.ToString();
            }
            else
            {
                colourSupportValue = "False";
            }
            if(isImpressionsCountsByMediaSizePresent == null)
            { 
            var totalImpressionsSubMcos = totalImpressionsMco.Value as List<Mco>;
            if (totalImpressionsSubMcos != null)
            {
                // ToList iterates over a copy, so removing the colour entry from the real list
                // inside the loop does not break the enumeration.
                foreach (var subMco in totalImpressionsSubMcos.ToList())
                {
                    if (subMco.Name == "ImpressionsColorImpressions" && colourSupportValue == "False")
                        totalImpressionsSubMcos.Remove(subMco);
                }

                // This flag is set by parsing the monochrome entry. It stays false when that entry
                // is absent or not numeric, which triggers the derived value below.
                bool isImpressionsTotalImpressionsPresent = false;
                foreach (var subMco in totalImpressionsSubMcos)
                {
                    switch (subMco.Name)
                    {


                        case "ImpressionsTotalImpressions":
                            totalEnginePage = Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                            break;
                        case "ImpressionsColorImpressions":
                            totalColorPage = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(subMco);
                            break;
                        case "ImpressionsMonochromeImpressions":
                            isImpressionsTotalImpressionsPresent = double.TryParse(subMco.Value.ToString(), out totalMonoPage);
                            break;
                    }
                }

                // Example: total 1000 and colour 300 give a monochrome count of 700. When the
                // colour entry was removed, totalColorPage keeps its earlier value (0 on a fresh
                // instance), so monochrome equals the total.
                if (!isImpressionsTotalImpressionsPresent)
                    UpdateImpressionsCounter(totalImpressionsSubMcos, "ImpressionsMonochromeImpressions", totalEnginePage - totalColorPage);
            }
            }
            else
            { 
               var newTotalLifeCountValue = isImpressionsCountsByMediaSizePresent.Value as List<Mco>;
               if (newTotalLifeCountValue != null)
               {
                  foreach (var subMco in newTotalLifeCountValue)
                  {
                     // Each helper entry overwrites totalEnginePage, so it ends up holding the
                     // last entry's value.
                     totalEnginePage = Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                  }
               }
               totalImpressionsMco.Value = newTotalLifeCountValue;
               mcoResponse.RemoveMcoResponse(isImpressionsCountsByMediaSizePresent);
            }
            mcoResponse.RemoveMcoResponse(colorSupport);

        }


        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and sends halves to even, so 700.5 is
        /// stored as 700. Adding a new entry gives integer metadata to every entry still lacking
        /// metadata, while updating an existing entry leaves its metadata as it is.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, double value)
        {
            var subMcoValue = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();

            if (subMcoValue == null)
            {
                subMcoList.Add(new Mco(mcoName, Convert.ToInt32(value, CultureInfo.InvariantCulture), McoType.Simple));
                foreach (var subMco in subMcoList)
                {
                    if (subMco.Metadata == null)
                        subMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForInteger(subMco);
                }
            }
            else
                subMcoValue.Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
