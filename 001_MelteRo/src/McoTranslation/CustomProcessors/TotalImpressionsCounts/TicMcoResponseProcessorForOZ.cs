/*
 * Fills the total impressions MCO for OZ devices by summing the per-media-size impressions table.
 * IcbmsMcoResponseProcessorForOZ is run first on ImpressionsCountsByMediaSize, and its result is
 * ignored. The requested MCO's list is then seeded with zero monochrome and total counters, plus
 * colour when ColourSupport is present and not False. The media-size rows are summed and written
 * back when the sub-MCO named Impressions is reached, and the requested MCO is marked successful.
 * The media-size and ColourSupport responses are then removed, so only the totals remain.
 */
using System;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;

namespace McoTranslation.CustomProcessors.TotalImpressionsCounts
{
    public class TicMcoResponseProcessorForOZ : McoResponseProcessor
    {
        public TicMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessImpressionsCountsByMediaSize(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This method process mapped data for impression counts by media size.
        /// </summary>
        /// <param name="mcoName">mco name</param>
        private void ProcessImpressionsCountsByMediaSize(string mcoName)
        {
            double colorImpressionsTotal = 0;
            double monochromeImpressionsTotal = 0;
            double totalImpressionsTotal = 0;
            string mediaSizeName = string.Empty;
            List<string> mediaSizeNameCollection = new List<string>();
            

            // This runs before any lookup here, so the ImpressionsCountsByMediaSize entry read
            // below is whatever that processor has left in the response.
            var icbms = new IcbmsMcoResponseProcessorForOZ(mcoResponse, operationType);
            icbms.Process("ImpressionsCountsByMediaSize");

            Mco ImpressionsCountsByMediaSizeMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            if (ImpressionsCountsByMediaSizeMco == null)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Debug("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", message=Item not present in the item responses.");
                return;
            }

            List<Mco> subMcoMediaSize;
            // A null value gets an empty list that is stored on the MCO straight away, so the
            // counters added below land on the response.
            if (ImpressionsCountsByMediaSizeMco.Value == null)
            {
                subMcoMediaSize = new List<Mco>();
                ImpressionsCountsByMediaSizeMco.Value = subMcoMediaSize;

            }
            else
                subMcoMediaSize = ImpressionsCountsByMediaSizeMco.Value as List<Mco>;

            // Seeding the entries first means the later writes take the update branch of
            // ValidateandAssignMcoValue, which is the branch that sets double metadata.
            ValidateandAssignMcoValue("ImpressionsMonochromeImpressions", ref subMcoMediaSize, monochromeImpressionsTotal);
            ValidateandAssignMcoValue("ImpressionsTotalImpressions", ref subMcoMediaSize, totalImpressionsTotal);

            var colorSupport = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ColourSupport");

            // A missing ColourSupport entry or a null value counts as False, so colour is left out
            // for those devices.
            string colourSupportValue = colorSupport?.Value?.ToString() ?? "False";
            if (colourSupportValue != "False")
            {
                ValidateandAssignMcoValue("ImpressionsColorImpressions", ref subMcoMediaSize, colorImpressionsTotal);
            }


            Mco newImpressionsCountsByMediaSizeMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByMediaSize");
            var subMcos = newImpressionsCountsByMediaSizeMco?.Value as List<Mco>;
            if (subMcos != null)
            {
                foreach (var subMco in subMcos)
                {

                    var impressionsCountsByMediaSize = subMco.Value as Collection<List<Mco>>;

                    if (impressionsCountsByMediaSize != null)
                    {

                        foreach (var item in impressionsCountsByMediaSize)
                        {
                            // The collection receives the previous row's media size name before
                            // the current row is read, and items are summed only while the current
                            // name is not in it. With rows named A, B, A, the first A and B are
                            // counted, and the second A is skipped because A was added before it
                            // was read. Items that come before MediaSizeName in a row are checked
                            // against the previous row's name.
                            mediaSizeNameCollection.Add(mediaSizeName);
                            foreach (var vals in item)
                            {
                                if (vals.Name == "MediaSizeName")
                                {
                                    mediaSizeName = vals.Value.ToString();
                                }
                                if (!mediaSizeNameCollection.Contains(mediaSizeName))
                                {
                                    switch (vals.Name)
                                    {
                                        case "ColorImpressions":
                                            colorImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(vals);
                                            break;
                                        case "MonochromeImpressions":
                                            monochromeImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(vals);
                                            break;
                                        case "TotalImpressions":
                                            totalImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(vals);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }

                        }
                    }
                    // Sums accumulate across every sub-MCO and are written only at the one named
                    // Impressions.
                    if (subMco.Name.Equals("Impressions"))
                    {
                       
                        if (colourSupportValue != "False")
                        {
                            ValidateandAssignMcoValue("ImpressionsColorImpressions", ref subMcoMediaSize, colorImpressionsTotal);
                        }
                        ValidateandAssignMcoValue("ImpressionsMonochromeImpressions", ref subMcoMediaSize, monochromeImpressionsTotal);
                        ValidateandAssignMcoValue("ImpressionsTotalImpressions", ref subMcoMediaSize, totalImpressionsTotal);
                    }
                    // Success is recorded once per sub-MCO of the media-size response, even for
                    // entries whose value is not a table.
                    McoResponseResult mcoResponseResult = new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None };
                    mcoResponse.UpdateMcoResponse(ImpressionsCountsByMediaSizeMco, mcoResponseResult);
                }
            }
            // Both removals happen even when the media-size response had no list.
            mcoResponse.RemoveMcoResponse(newImpressionsCountsByMediaSizeMco);
            mcoResponse.RemoveMcoResponse(colorSupport);
        }

        /// <summary>
        /// This method checks and assigns the value for sub-mco mapping 
        /// </summary>
        /// <param name="subMcoName">Sub-mco</param>
        /// <param name="subMcos">Sub-mco list</param>
        /// <param name="counterValue">counter value</param>
        private static void ValidateandAssignMcoValue(string subMcoName, ref List<Mco> subMcos, double counterValue)
        {

            // An existing entry gets the new value, plus double metadata if it has none. When the
            // list is null, a new one is created and handed back through ref. A missing entry is
            // appended without metadata.
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) != null)
            {
                Mco singleSubMco = subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) ??
                                        new Mco(subMcoName, null, McoType.Simple);
                singleSubMco.Value = counterValue;

                if (singleSubMco.Metadata == null)
                {
                    singleSubMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(singleSubMco);
                }
            }
            else
            {
                if (subMcos == null)
                {
                    subMcos = new List<Mco>();
                }
                subMcos.Add(new Mco(subMcoName, counterValue, McoType.Simple));
            }

        }
    }
}
