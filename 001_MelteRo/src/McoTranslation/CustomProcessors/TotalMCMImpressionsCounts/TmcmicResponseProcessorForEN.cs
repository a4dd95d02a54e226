/*
 * Turns the McmImpressionsCountsByMediaSize response data for EnterpriseMfp devices into
 * per-category totals of accent-colour and full-colour impressions. First the McmCountsByMediaSize
 * response processor fills that data in the shared response. Then, for each category, the counters
 * are summed across all of its lists into instance fields. The sums are written as sub-items of
 * the response entry named by mcoName. Process catches every exception, logs it and reports false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.McmCountsByMediaSize;
using McoTranslation.Message;
using static EapNetworkLib.EapLog;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;

namespace McoTranslation.CustomProcessors.TotalMCMImpressionsCounts
{
    public  class TmcmicResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// Running totals for the category being processed. The summing loop writes them and
        /// AssignValuesToTotalMCM reads them, and ResetMcoValue zeroes them before each category so
        /// sums never carry over.
        /// </summary>
        double totalAccentColorOffice;
        double totalFullColorOffice;
        double totalAccentColorPro;
        double totalFullColorPro;
        double totalAccentColorPres;
        double totalFullColorPres;
        double totalAccentColorMax;
        double totalFullColorMax;
        double totalFullColor;
        double totalAccentColor;

        public TmcmicResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
      : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Returns true whenever no exception is thrown, even when the inner processor reports
        /// false and nothing is written.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {


                ProcessMcmCountsByMediaSize(mcoName);


                return true;
            }
            catch (Exception e)
            {
                // The log line names the device model and serial number, this processor's type,
                // the item and the exception. The null-conditional operators keep a missing device
                // record from causing a second exception here.
                McoTranslationLog.Error(
                    "model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + 
                    ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + 
                    ", processor=" + this.GetType().Name + 
                    ", item=" + mcoName + 
                    ", exception=" + e.GetType().Name + 
                    ", exception message=" + e.Message);
                return false;
            }
           
        }

         private void ProcessMcmCountsByMediaSize(string mcoName)
        {

            // The variable name mcoTotalScansProcessor is kept as it is; it runs the
            // McmCountsByMediaSize processor for the same response and operation type.
            McmCountsByMediaSizeMcoResponseProcessorForEN mcoTotalScansProcessor = new McmCountsByMediaSizeMcoResponseProcessorForEN(mcoResponse, operationType);
            // The key object is captured before the processor runs. Its Value is read only after
            // the processor succeeds, so whatever the processor stores on that key is what gets
            // summed.
            Mco impressions = mcoResponse.McoResponses.Keys.FirstOrDefault(mcoval => mcoval.Name == "McmImpressionsCountsByMediaSize");


            // If the processor returns false, the whole method writes nothing.
            if (mcoTotalScansProcessor.Process("McmImpressionsCountsByMediaSize"))
            {
                // Holds one Mco per category, such as CopyImpressions. If the key was not found,
                // the next access throws, and Process catches it and returns false.
                List<Mco> McmImpressionsCountsByMediaSizeList = impressions.Value as List<Mco>;

                // This is the target list for the totals. SingleOrDefault throws when several
                // entries share mcoName, and a missing entry throws on .Value; both cases end in
                // Process returning false.
                List<Mco> subMcosList = mcoResponse.McoResponses.Keys.SingleOrDefault(a => a.Name.Equals(mcoName)).Value as List<Mco>;
                foreach (Mco mco in McmImpressionsCountsByMediaSizeList)
                {
                    // Each category's Value is a collection of lists, and every list carries named
                    // counters. All lists in a category are added together.
                    Collection<List<Mco>> subMcosLists = mco.Value as Collection<List<Mco>>;
                    ResetMcoValue();
                    foreach (List<Mco> subMcoLst in subMcosLists)
                    {
                        foreach (Mco subMco in subMcoLst)
                        {
                            switch (subMco.Name)
                            {
                                case "AccentColorProImpressions":
                                    {
                                        totalAccentColorPro += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "FullColorProImpressions":
                                    {
                                        totalFullColorPro += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "AccentColorPresImpressions":
                                    {
                                        totalAccentColorPres += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "FullColorPresImpressions":
                                    {
                                        totalFullColorPres += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "AccentColorMaxImpressions":
                                    {
                                        totalAccentColorMax += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "FullColorMaxImpressions":
                                    {
                                        totalFullColorMax += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "AccentColorOfficeImpressions":
                                    {
                                        totalAccentColorOffice += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "FullColorOfficeImpressions":
                                    {
                                        totalFullColorOffice += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "AccentColorImpressions":
                                    {
                                        totalAccentColor += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                                case "FullColorImpressions":
                                    {
                                        totalFullColor += Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                                        break;
                                    }
                            }
                        }
                    }

                    // Called once per category after its lists are summed, so the totals passed
                    // are that category's alone.
                    AssignValuesToTotalMCM(mco.Name, subMcosList);
                }
            }
        }

        /// <summary>
        /// Only three category names produce output. Totals for any other category are computed and
        /// then dropped when the next category resets them.
        /// </summary>
        private void AssignValuesToTotalMCM(string subMcoName, List<Mco> subMcosLists)
        {
            if (subMcoName.Equals("CopyImpressions") || subMcoName.Equals("PrintOtherImpressions") || subMcoName.Equals("Impressions"))
            {
                // Output names are the category name joined directly to the counter name. For
                // example, if CopyImpressions has two lists with AccentColorProImpressions 3 and
                // 5, the target gets CopyImpressionsAccentColorProImpressions = 8.
                UpdateImpressionsCounter(subMcosLists, subMcoName+"AccentColorProImpressions", totalAccentColorPro);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "FullColorProImpressions", totalFullColorPro);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "AccentColorPresImpressions", totalAccentColorPres);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "FullColorPresImpressions", totalFullColorPres);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "AccentColorMaxImpressions", totalAccentColorMax);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "FullColorMaxImpressions", totalFullColorMax);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "AccentColorOfficeImpressions", totalAccentColorOffice);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "FullColorOfficeImpressions", totalFullColorOffice);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "AccentColorImpressions", totalAccentColor);
                UpdateImpressionsCounter(subMcosLists, subMcoName + "FullColorImpressions", totalFullColor);
            }
        }

        /// <summary>
        /// Sets all ten category totals back to zero.
        /// </summary>
        private void ResetMcoValue()
        {
            totalAccentColorOffice = 0d;
            totalFullColorOffice = 0d;
            totalAccentColorPro = 0d;
            totalFullColorPro = 0d;
            totalAccentColorPres = 0d;
            totalFullColorPres = 0d;
            totalAccentColorMax = 0d;
            totalFullColorMax = 0d;
            totalFullColor = 0d;
            totalAccentColor = 0d;

        }

        /// <summary>
        /// Writes value into the sub-item named mcoName, or adds one if it is absent.
        /// SingleOrDefault throws if the list already holds two items with that name.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, double value)
        {
            var existingColorImpressionsSubMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (existingColorImpressionsSubMco == null)
            {
                // The new Simple Mco carries the total. Every item in the list that has no
                // metadata, not only the new one, then gets double-typed metadata.
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                foreach (Mco responseitem in subMcoList)
                {
                    if (responseitem.Metadata == null)
                    {
                        responseitem.Metadata = ReturnMetadata.GetMetaDataForDouble(responseitem);
                    }
                }

            }
            else
            {
                // An existing sub-item only has its value replaced. Its metadata is left as it is.
                existingColorImpressionsSubMco.Value = value;
            }
        }


    }
}
