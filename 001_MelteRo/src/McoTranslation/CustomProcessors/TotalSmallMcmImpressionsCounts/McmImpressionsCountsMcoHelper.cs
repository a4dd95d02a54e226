/*
 * Rolls per-media-size impression counters from a device response up into totals stored under a
 * requested MCO. Both entry points hand off to McoResponseProcessor. The enterprise one first
 * wraps the response in a FixedPointToDoubleMcoResponseProcessor, whose Process call must succeed
 * before anything is summed; the distributed one skips that step. McoResponseProcessor finds the
 * requested MCO's list, or marks that MCO not supported when its value is null. It then walks the
 * McmImpressionsCountsByMediaSize entry, filters rows by media size for the small and large
 * totals, and sums ten color counters per sub MCO. AssignValueToResponse writes each sum into that
 * list through UpdateImpressionsCounter, and any exception is traced and turned into a false
 * return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using McoTranslation.Utility;
using MelteRo;

namespace McoTranslation.CustomProcessors.TotalSmallMcmImpressionsCounts
{
    /// <summary>
    /// Holds only static members; the state they share is the mcoResponse passed in and the list
    /// taken from it.
    /// </summary>
    public class McmImpressionsCountsMcoHelper
    {
        /// <summary>
        /// Builds the fixed-point processor over the same response and operation type, so
        /// McoResponseProcessor can call its Process before reading the media-size data. Returns
        /// true when processing finishes without throwing. On any exception it traces the MCO name
        /// and the exception and returns false, and changes already written into the response stay
        /// in place.
        /// </summary>
        internal static bool TotalMcmCountMcoResponseProcessorForEnterprise(
            string mcoName,
            McoDeviceResponse mcoResponse,
            RequestOperationType operationType)
        {
            try
            {
                FixedPointToDoubleMcoResponseProcessor impressionsProcessor =
                                        new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);

                McoResponseProcessor(mcoName, mcoResponse, impressionsProcessor);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(
                        CultureInfo.InvariantCulture,
                        "Expection is thrown in {0} post procession {1}",
                        mcoName,
                        e));
                return false;
            }
        }

        /// <summary>
        /// Passes no fixed-point processor, so the guard in McoResponseProcessor is not applied.
        /// That guard requires Process to succeed and both the target list and the media-size value
        /// to be present. Same true/false contract as the enterprise entry point.
        /// </summary>
        internal static bool TotalMcmCountMcoResponseProcessorForDistributedEnterprise(
               string mcoName,
               McoDeviceResponse mcoResponse,
               RequestOperationType operationType)
        {
            try
            {
                McoResponseProcessor(mcoName, mcoResponse, null);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError(string.Format(
                        CultureInfo.InvariantCulture,
                        "Expection is thrown in {0} post procession {1}",
                        mcoName,
                        e));
                return false;
            }
        }

        /// <summary>
        /// Changes mcoResponse in place rather than returning a result. Exceptions, for example
        /// from a counter that does not convert to double or a row with two MediaSizeName entries,
        /// propagate to the calling entry point.
        /// </summary>
        private static void McoResponseProcessor(string mcoName, McoDeviceResponse mcoResponse, FixedPointToDoubleMcoResponseProcessor impressionsProcessor)
        {
            // Stays null unless a matching MCO with a non-null value is found; it is the same list
            // object that MCO holds, so totals added later land in the response itself.
            List<Mco> responseMcosList = null;

            // Initialize the count value for mcoName
            foreach (Mco mco in mcoResponse.McoResponses.Keys.ToList())
            {
                // The name match is case-insensitive; Keys.ToList() iterates over a copy of the
                // keys rather than the live collection that UpdateMcoResponse is called on.
                if (string.Compare(mco.Name, mcoName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A null value marks this match not supported and the search goes on, so a
                    // later match with a value can still supply the list.
                    if (mco.Value == null)
                    {
                        McoResponseResult response = new McoResponseResult();
                        response.ResultCode = McoResultCode.McoNotSupported;
                        response.ResultReason = McoResultReason.NotSupportedByFirmware;
                        mcoResponse.UpdateMcoResponse(mco, response);
                    }
                    else
                    {
                        // If the value is not a List<Mco>, the cast yields null and the search
                        // still stops here.
                        responseMcosList = mco.Value as List<Mco>;
                        break;
                    }
                }
            }

            // Iterate through each Mco in the response to get the counts
            foreach (Mco mco in mcoResponse.McoResponses.Keys.ToList())
            {
                // process MCO response of McmImpressionsCountsByMediaSize
                if (string.Compare(mco.Name, "McmImpressionsCountsByMediaSize", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // preprocessing in the enterprise flow needs to be done to return accurate data
                    if (impressionsProcessor != null && (!impressionsProcessor.Process(mco.Name)
                        || null == responseMcosList || null == mco.Value))
                    {
                        // Leaves the outer loop, so nothing is summed or written for the whole
                        // response.
                        break;
                    }

                    // Each element is one sub MCO whose name later prefixes the ten total names.
                    List<Mco> responseSubMcosList = mco.Value as List<Mco>;

                    if (responseSubMcosList != null)
                    {
                        foreach (Mco responseSubMco in responseSubMcosList)
                        {
                            // Totals restart at zero for every sub MCO; rows rejected by the
                            // media-size filter add nothing.
                            double accentColorMcoValue = 0;
                            double fullColorMcoValue = 0;
                            double accentColorOfficeMcoValue = 0;
                            double fullColorOfficeMcoValue = 0;
                            double accentColorProMcoValue = 0;
                            double fullColorProMcoValue = 0;
                            double accentColorPresMcoValue = 0;
                            double fullColorPresMcoValue = 0;
                            // get impression counts for MCO "TotalMaxImpressionCounts"
                            double accentColorMaxMcoValue = 0;
                            double fullColorMaxMcoValue = 0;

                            // Each List<Mco> in this collection is one row of counters for a
                            // single media size.
                            Collection<List<Mco>> responseSubMcos =
                                responseSubMco.Value as Collection<List<Mco>>;

                            // An empty or non-collection value skips AssignValueToResponse, so no
                            // totals are written for this sub MCO. If rows exist but all are
                            // filtered out, zeros are written.
                            if (responseSubMcos != null && responseSubMcos.Count > 0)
                            {
                                foreach (List<Mco> responseMcos in responseSubMcos)
                                {
                                    // For pruduct type of "MAX", it need to return all impressions
                                    MediaSize value = MediaSize.Small;

                                    // mcoName is compared case-insensitively. For any name other
                                    // than the two handled here, every row is kept and the initial
                                    // Small value is never read, so the sums cover all media
                                    // sizes.
                                    if (string.Compare(
                                        mcoName,
                                        "TotalSmallMcmImpressionsCounts",
                                        StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        // SingleOrDefault throws if a row holds more than one
                                        // MediaSizeName; this name match is case-sensitive.
                                        Mco responseMco =
                                          responseMcos.SingleOrDefault(m => m.Name == "MediaSizeName");

                                        // If media size is not supported by this device - continue
                                        if (responseMco == null || responseMco.Value == null ||
                                          !McoHelper.GetMediaSize(responseMco.Value.ToString(), out value))
                                        {
                                            // For the small total, rows are skipped when they have
                                            // no size name, a null value, or a name GetMediaSize
                                            // cannot map; Large rows are skipped by the next
                                            // check.
                                            continue;
                                        }
                                        else if (value == MediaSize.Large)
                                        {
                                            continue;
                                        }
                                    }
                                    else if (string.Compare(
                                        mcoName,
                                        "TotalLargeMcmImpressionsCounts",
                                        StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        // For the large total, the same missing or unmapped rows
                                        // are skipped, plus any row that maps to Small.
                                        Mco responseMco =
                                          responseMcos.SingleOrDefault(m => m.Name == "MediaSizeName");

                                        // If media size is not supported by this device - continue
                                        if (responseMco == null || responseMco.Value == null ||
                                          !McoHelper.GetMediaSize(responseMco.Value.ToString(), out value) || MediaSize.Small == value)
                                        {
                                            continue;
                                        }
                                    }

                                    // Counter names are matched case-sensitively. Take two rows:
                                    // {Small, AccentColorImpressions "10"} and {Large,
                                    // AccentColorImpressions "5"}. They give 10 for the small
                                    // total, 5 for the large total and 15 for any other name.
                                    foreach (Mco m in responseMcos)
                                    {
                                        if (m.Name.Equals("AccentColorImpressions"))
                                        {
                                            accentColorMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("FullColorImpressions"))
                                        {
                                            fullColorMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("AccentColorOfficeImpressions"))
                                        {
                                            accentColorOfficeMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("FullColorOfficeImpressions"))
                                        {
                                            fullColorOfficeMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("AccentColorProImpressions"))
                                        {
                                            accentColorProMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("FullColorProImpressions"))
                                        {
                                            fullColorProMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("AccentColorPresImpressions"))
                                        {
                                            accentColorPresMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("FullColorPresImpressions"))
                                        {
                                            fullColorPresMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("AccentColorMaxImpressions"))
                                        {
                                            accentColorMaxMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }

                                        if (m.Name.Equals("FullColorMaxImpressions"))
                                        {
                                            fullColorMaxMcoValue += Convert.ToDouble(m.Value, CultureInfo.InvariantCulture);
                                        }
                                    }
                                }

                                // Called once per sub MCO after all its rows are summed, and
                                // writes into the list found in the first loop.
                                AssignValueToResponse(
                                    responseMcosList,
                                    responseSubMco.Name,
                                    accentColorMcoValue,
                                    fullColorMcoValue,
                                    accentColorOfficeMcoValue,
                                    fullColorOfficeMcoValue,
                                    accentColorProMcoValue,
                                    fullColorProMcoValue,
                                    accentColorPresMcoValue,
                                    fullColorPresMcoValue,
                                    accentColorMaxMcoValue,
                                    fullColorMaxMcoValue);
                            }
                        }

                        // Only the first McmImpressionsCountsByMediaSize entry whose value is a
                        // List<Mco> is processed; an entry with another value type falls through
                        // and the search goes on.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds each target name as the sub MCO name followed by the counter name, so a sub MCO
        /// named X yields XAccentColorImpressions, XFullColorImpressions and so on: ten names,
        /// written in a fixed order.
        /// </summary>
        private static void AssignValueToResponse(
        List<Mco> responseMcosList,
        string subComplexMcosName,
        double accentColor,
        double fullColor,
        double accentColorOffice,
        double fullColorOffice,
        double accentColorPro,
        double fullColorPro,
        double accentColorPres,
        double fullColorPres,
        double accentColorMax,
        double fullColorMax)
        {
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "AccentColorImpressions", accentColor);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "FullColorImpressions", fullColor);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "AccentColorOfficeImpressions", accentColorOffice);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "FullColorOfficeImpressions", fullColorOffice);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "AccentColorProImpressions", accentColorPro);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "FullColorProImpressions", fullColorPro);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "AccentColorPresImpressions", accentColorPres);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "FullColorPresImpressions", fullColorPres);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "AccentColorMaxImpressions", accentColorMax);
            UpdateImpressionsCounter(responseMcosList, subComplexMcosName + "FullColorMaxImpressions", fullColorMax);
        }

        private static void UpdateImpressionsCounter(List<Mco> responseMcosList, string mcoName, double value)
        {
            // Exact, case-sensitive name lookup; SingleOrDefault throws if the list already holds
            // two entries with this name.
            Mco m = responseMcosList.Where(x => x.Name == mcoName).SingleOrDefault();

            if (m == null)
            {
                // A missing total is added as a Simple MCO carrying the double value.
                responseMcosList.Add(new Mco(mcoName, value, McoType.Simple));

                // Fills metadata for every entry in the list that lacks it, not only for the one
                // just added.
                foreach (Mco responseMco in responseMcosList)
                {
                    if (responseMco.Metadata == null)
                    {
                        responseMco.Metadata = ReturnMetadata.GetMetaDataForDouble(responseMco);
                    }
                }
            }
            else
            {
                // An existing total is overwritten, not added to, and its metadata is kept.
                m.Value = value;
            }
        }
    }
}
