/*
 * Turns the raw per-media-size counters returned in the ImpressionsCountsHelper item into
 * Impressions rows giving media size, monochrome, colour and total impressions. Process wraps the
 * work and turns any exception into a logged error and a false result. The helper and the
 * ImpressionBasedDuplexCountSupported item, both added by the matching request processor, are read
 * first. The duplex flag then picks the formula, each helper entry becomes one row appended to the
 * Impressions collection, and both helper items are removed from the response at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize
{
    /// <summary>
    /// Impressions Counts By Media Size Custom Response Processor Class
    /// </summary>
    internal class IcbmsMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// These hold the results for the row being built and are passed to
        /// AddImpressionsandAssign. As instance fields they outlive a single entry, so ResetValues
        /// clears them before each row.
        /// </summary>
        double impressionsTotalImpressions, impressionsMonoImpressions, impressionsColorImpressions;

        /// <summary>
        /// IcbmsMcoResponseProcessorForOZ Constructor
        /// </summary>
        /// <param name="mcoResponse">MCO Response</param>
        /// <param name="operationType">Request Operation Type</param>
        public IcbmsMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process data
        /// </summary>
        /// <param name="mcoName">MCO Name</param>
        /// <returns>true if success, else false</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessImpressionsCountsByMediaSize(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // When the Impressions item is present but a helper item is missing, reading its
                // Value throws. That exception, and any other, ends here. The log line names the
                // model, serial, processor and item, and the caller sees false.
                EapLog.McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        private void ProcessImpressionsCountsByMediaSize(string mcoName)
        {
            string mediaSize = string.Empty;
            string mcoDuplex = string.Empty;

            double counterSimpColor = 0, counterSimpMono = 0, counterDuplexMono = 0;
            double counterDuplexColor = 0, counterDuplexExtraMono = 0, counterDuplexExtraColor = 0;

            Mco mcoImpression = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            Collection<List<Mco>> mImpres = null;

            //Grab the Mco values for Impressions counter and Duplex support check values
            Mco mcoCheck = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsHelper");
            Mco mcoDuplexSupport = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionBasedDuplexCountSupported");

            //Change the data type for "Impressions" Mco only if we get the value for it.
            if (mcoImpression != null)
            {
                // With no value yet, the Impressions item gets a one-element list holding a new
                // MCO named Impressions, whose value is an empty collection of rows.
                // AddImpressionsandAssign later finds that inner MCO by name and appends to its
                // collection.
                if (mcoImpression.Value == null)
                {
                    mImpres = new Collection<List<Mco>>();
                    Mco o = new Mco("Impressions", mImpres, McoType.Simple);

                    if (o.Metadata == null)
                    {
                        o.Metadata = McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoCollectionSet(o);
                    }

                    //root mco
                    mcoImpression.Value = new List<Mco>() { o };
                }
                else
                {
                    mImpres = mcoImpression.Value as Collection<List<Mco>>;
                }

                // A missing duplex-support value is treated as "False", which selects the formula
                // that doubles duplex counts.
                if (mcoDuplexSupport.Value != null)
                {
                    mcoDuplex = mcoDuplexSupport.Value.ToString();
                }
                else
                {
                    mcoDuplex = "False";
                }
            }

            //do Impressions calc and assign to Impressions MCO
            if (mcoImpression != null)
            {
                //the value of Impressions mco  is a collection.
                List<Mco> subMcosImp = mcoImpression.Value as List<Mco>;

                //the value of mcoCheck is a collection.
                if (mcoCheck.Value != null)
                {
                    // Each helper child whose value is a collection of lists contributes one row
                    // per list. Children of any other type add no rows.
                    foreach (Mco hmco in mcoCheck.Value as List<Mco>)
                    {
                        Collection<List<Mco>> ccl = hmco.Value as Collection<List<Mco>>;
                        if (ccl != null)
                        {
                            foreach (List<Mco> l in ccl)
                            {
                                // The computed results and raw counters are reset; mediaSize
                                // keeps the previous entry's value when an entry lacks that name.
                                ResetValues();
                                counterSimpColor = 0; counterSimpMono = 0; counterDuplexMono = 0;
                                counterDuplexColor = 0; counterDuplexExtraMono = 0; counterDuplexExtraColor = 0;
                                foreach (Mco mco in l)
                                {
                                    switch (mco.Name)
                                    {
                                        case "MediaSizeName":
                                            mediaSize = mco.Value.ToString();
                                            break;
                                        case "SimplexColor":
                                            // Each counter is taken from CheckedItemSupportedValue
                                            // and cast to double. Names not listed fall to the
                                            // default case and are ignored.
                                            counterSimpColor = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        case "SimplexMono":
                                            counterSimpMono = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        case "DuplexMono":
                                            counterDuplexMono = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        case "DuplexColor":
                                            counterDuplexColor = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        case "Duplex1ImageMono":
                                            counterDuplexExtraMono = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        case "Duplex1ImageColor":
                                            counterDuplexExtraColor = (double)McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(mco);
                                            break;
                                        default:
                                            break;

                                    }
                                }

                                // The comparison is exact and case-sensitive. A flag text other
                                // than "True" or "False" matches neither branch, so that row
                                // reports 0 mono, 0 colour and 0 total.
                                if (mcoDuplex == "True")
                                {
                                    // With the flag "True", the duplex counters are added as they
                                    // stand. For example, simplex mono 10 plus duplex mono 5 gives
                                    // 15 mono impressions.
                                    impressionsMonoImpressions = (counterSimpMono + counterDuplexMono);
                                    impressionsColorImpressions = (counterSimpColor + counterDuplexColor);
                                }

                                if (mcoDuplex == "False")
                                {
                                    // With the flag "False", each duplex count is doubled and the
                                    // one-image duplex count is subtracted. For example, simplex
                                    // 10, duplex 5 and one-image 1 give 10 + 10 - 1 = 19.
                                    impressionsMonoImpressions = (counterSimpMono + (counterDuplexMono * 2)) - counterDuplexExtraMono;
                                    impressionsColorImpressions = (counterSimpColor + (counterDuplexColor * 2)) - counterDuplexExtraColor;
                                }

                                // The total is mono plus colour, e.g. 19 mono and 4 colour give
                                // 23.
                                impressionsTotalImpressions = (impressionsMonoImpressions + impressionsColorImpressions);
                                AddImpressionsandAssign(ref subMcosImp, mediaSize, impressionsMonoImpressions, impressionsColorImpressions, impressionsTotalImpressions);
                            }
                        }

                        // Success is set once per helper child, after its rows are appended, even
                        // when that child contributed no rows.
                        mcoResponse.UpdateMcoResponse(mcoImpression, 
                            new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None});
                    }
                }
            }
            //Remove temporary MCO
            mcoResponse.RemoveMcoResponse(mcoCheck);
            // Like the removal above, this runs whether or not the Impressions item was found. An
            // exception earlier in the method skips both removals.
            mcoResponse.RemoveMcoResponse(mcoDuplexSupport);
        }

        private void ResetValues()
        {
            impressionsMonoImpressions = 0;
            impressionsColorImpressions = 0;
            impressionsTotalImpressions = 0;
        }

        /// <summary>
        /// Builds one row of four MCOs and appends it to the row collection of the MCO named
        /// Impressions inside subMcosImp. If no MCO has that name, nothing is changed. Afterwards
        /// every row, old and new, gets string metadata for MediaSizeName and double metadata for
        /// its other fields wherever metadata is missing.
        /// </summary>
        private void AddImpressionsandAssign(ref List<Mco> subMcosImp, string mediaSize, double counterMono, double counterColor, double counterTotal)
        {
            List<Mco> subList = new List<Mco>();

            subList.Add(new Mco("MediaSizeName", mediaSize, McoType.Simple));
            subList.Add(new Mco("MonochromeImpressions", counterMono, McoType.Simple));
            subList.Add(new Mco("ColorImpressions", counterColor, McoType.Simple));
            subList.Add(new Mco("TotalImpressions", counterTotal, McoType.Simple));

            // SingleOrDefault throws if more than one MCO is named Impressions, and Process
            // reports that as a failure.
            Mco subMcoUpdate = subMcosImp.Where(x => x.Name == "Impressions").SingleOrDefault();

            //the value of  Impressions MCO is a collection of MCO lists.
            if (subMcoUpdate != null)
            {
                Collection<List<Mco>> subMcosList = subMcoUpdate.Value as Collection<List<Mco>>;
                if (subMcosList != null)
                {
                    subMcosList.Add(subList);
                }
                subMcoUpdate.Value = subMcosList;

                // Metadata is revisited for all rows on each call, so a row added earlier without
                // metadata is completed here too. Rows that already have metadata keep it.
                foreach (List<Mco> l in subMcoUpdate.Value as Collection<List<Mco>>)
                {
                    foreach (Mco mco in l)
                    {
                        if (mco.Name == "MediaSizeName")
                        {
                            if (mco.Metadata == null)
                            {
                                mco.Metadata = McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForString(mco);
                            }
                        }
                        else
                        {
                            if (mco.Metadata == null)
                            {
                                mco.Metadata = McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(mco);
                            }
                        }

                    }
                }
            }
        }
    }
}
