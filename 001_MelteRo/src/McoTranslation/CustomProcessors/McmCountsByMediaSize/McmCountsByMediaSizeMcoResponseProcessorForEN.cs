/*
 * Rolls per-media-size impression counts from each sibling group of the
 * "McmImpressionsCountsByMediaSize" item into its "Impressions" group, and gives each source row
 * total accent and full colour counts. Process is the entry point and turns any exception into a
 * logged error and a false result. ProcessMcmCountsByMediaSize first runs a
 * FixedPointToDoubleMcoResponseProcessor and stops unless it returns true. It then walks each row,
 * reading the row's counts into the instance fields. It finds or creates the matching Impressions
 * row and adds those field values to it. Because the fields are shared scratch state, each row
 * must be reset before it is read and consumed before the next row starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.McmCountsByMediaSize
{
    /// <summary>
    /// Aggregates Page Counts and Media Size counts
    /// Create new MCOs if needed
    /// </summary>
    public class McmCountsByMediaSizeMcoResponseProcessorForEN : McoResponseProcessor
    {
        /// <summary>
        /// Keeps the response and operation type in the base class, where the other methods read
        /// them as mcoResponse and operationType.
        /// </summary>
        public McmCountsByMediaSizeMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        { }


        /// <inheritdoc />
        public override bool Process(string mcoName)
        {
            // Any failure is caught here, including a bad double cast or more than one match in a
            // SingleOrDefault lookup, so the caller only ever sees a true or false result.
            try
            {
                ProcessMcmCountsByMediaSize(mcoName);

                return true;
            }
            catch (Exception ex)
            {
                // The format string holds slots {0} to {3} and is joined with the slots {4} and
                // {5} below, giving six arguments in all.
                const string genericLog = "model=" + "{0}" + ", serial=" + "{1}" + ", processor=" + "{2}" + ", item=" + "{3}";
                const string exceptionLog = ", exception=" + "{4}" + ", exception message=" + "{5}";

                EapLog.McoTranslationLog.Error(
                    string.Format(genericLog + exceptionLog,
                    mcoResponse.ResolvedDeviceInformation?.ModelName,
                    mcoResponse.ResolvedDeviceInformation?.SerialNumber,
                    GetType().Name,
                    mcoName,
                    ex.GetType().Name,
                    ex.Message));

                return false;
            }
        }

        private void ProcessMcmCountsByMediaSize(string mcoName)
        {
            // The counters below are cast with (double), so this step must succeed first; when it
            // returns false, nothing further is done and Process still returns true.
            var fixedPointProcessor = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);

            if (fixedPointProcessor.Process(mcoName))
            {
                // Only keys of complex type are passed on for aggregation.
                CustomProcessorHelpers.AggregateDuplicateMcos(mcoResponse.McoResponses.Select(x => x.Key).Where(mco => mco.Type == McoType.Complex).ToList());

                // Takes the first item with this name if several exist; when none exists, a debug
                // line is written and the method returns.
                var mainMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "McmImpressionsCountsByMediaSize");
                if (mainMco == null)
                {
                    string log = "model=" + "{0}" + ", serial=" + "{1}" + ", processor=" + "{2}" + ", item=" + "{3}" + ", message=" + "{4}";
                    EapLog.McoTranslationLog.Debug(string.Format(log,
                        mcoResponse.ResolvedDeviceInformation?.ModelName,
                        mcoResponse.ResolvedDeviceInformation?.SerialNumber,
                        GetType().Name,
                        mcoName,
                        "Item not present in the item responses."));

                    return;
                }

                // A null value becomes an empty list, which has no Impressions child, so the
                // method then returns at the next check.
                if (mainMco.Value == null)
                {
                    mainMco.Value = new List<Mco>();
                }

                // Both values become null when the types do not match, for example when
                // Impressions is not a Collection<List<Mco>>, and the method then returns without
                // changes.
                var mcoList = mainMco.Value as List<Mco>;
                var impressionSubMcos = mcoList?.SingleOrDefault(x => x.Name == "Impressions")?.Value as Collection<List<Mco>>;
                if (impressionSubMcos == null) return;

                foreach (var mco in mcoList)
                {
                    // Impressions is the target of the roll-up and is skipped, so its counts are
                    // not added to themselves.
                    if (mco.Name == "Impressions") continue;

                    (mco.Value as Collection<List<Mco>>)?.ToList().ForEach(subMcoList =>
                    {
                        // Clears the previous row's values, so a tier missing from this row counts
                        // as 0 and its media size is empty.
                        ResetMcoValue();

                        foreach (var subMco in subMcoList)
                        {
                            switch (subMco.Name)
                            {
                                case "MediaSizeName":
                                    mediaSize = subMco.Value.ToString();
                                    break;
                                case "AccentColorOfficeImpressions":
                                    accentColorOffice = (double)subMco.Value;
                                    break;
                                case "FullColorOfficeImpressions":
                                    fullColorOffice = (double)subMco.Value;
                                    break;
                                case "AccentColorProImpressions":
                                    accentColorPro = (double)subMco.Value;
                                    break;
                                case "FullColorProImpressions":
                                    fullColorPro = (double)subMco.Value;
                                    break;
                                case "AccentColorPresImpressions":
                                    accentColorPres = (double)subMco.Value;
                                    break;
                                case "FullColorPresImpressions":
                                    fullColorPres = (double)subMco.Value;
                                    break;
                                case "AccentColorMaxImpressions":
                                    accentColorMax = (double)subMco.Value;
                                    break;
                                case "FullColorMaxImpressions":
                                    fullColorMax = (double)subMco.Value;
                                    break;
                            }
                        }

                        // The names are taken before any appends, and an existing total is left
                        // untouched rather than replaced.
                        var subMcoNames = subMcoList.Select(x => x.Name).ToList();
                        if (!subMcoNames.Contains("AccentColorImpressions"))
                        {
                            // Appends an AccentColorImpressions entry when the row lacks one,
                            // holding the sum of the four accent
                            // tiers for this row.
                            subMcoList.Add(new Mco("AccentColorImpressions", accentColorOffice + accentColorPro + accentColorPres + accentColorMax, McoType.Simple));
                        }

                        // Worked example: FullColorOffice 10, Pro 5, Pres 0 and Max 2 give a
                        // FullColorImpressions entry of 17.
                        if (!subMcoNames.Contains("FullColorImpressions"))
                        {
                            subMcoList.Add(new Mco("FullColorImpressions", fullColorOffice + fullColorPro + fullColorPres + fullColorMax, McoType.Simple));
                        }

                        // Looks up the target row after the totals, so it matches on this row's
                        // media size; then it adds this row's counts to that target row.
                        var newSubMcoList = GetImpressionsCountsByMediaSize(impressionSubMcos, mediaSize);
                        UpdateImpressionsCounters(newSubMcoList);
                    });
                }
            }
        }

        /// <summary>
        /// Zeroes all eight tier fields and empties the media size, giving each row a fresh start.
        /// </summary>
        private void ResetMcoValue()
        {
            accentColorOffice = 0;
            fullColorOffice = 0;
            accentColorPro = 0;
            fullColorPro = 0;
            accentColorPres = 0;
            fullColorPres = 0;
            accentColorMax = 0;
            fullColorMax = 0;
            mediaSize = string.Empty;
        }

        /// <summary>
        /// Matches the row by comparing the string form of each MediaSizeName value. When no row
        /// matches, it appends a new row that holds only MediaSizeName to the Impressions
        /// collection and returns that row.
        /// </summary>
        private static List<Mco> GetImpressionsCountsByMediaSize(ICollection<List<Mco>> impressionSubMcos, string mediaSize)
        {
            var subMco = impressionSubMcos.SingleOrDefault(x => x.Any(y => y.Name == "MediaSizeName" && y.Value.ToString() == mediaSize));
            if (subMco == null)
            {
                subMco = new List<Mco> { new Mco("MediaSizeName", mediaSize, McoType.Simple) };
                impressionSubMcos.Add(subMco);
            }

            return subMco;
        }

        /// <summary>
        /// The two totals are recomputed from the tier fields. In the example above, the target's
        /// FullColorImpressions rises by 17 and its FullColorOfficeImpressions by 10.
        /// </summary>
        private void UpdateImpressionsCounters(List<Mco> subMcoList)
        {
            UpdateImpressionsCounter(subMcoList, "AccentColorImpressions", accentColorOffice + accentColorPro + accentColorPres + accentColorMax);
            UpdateImpressionsCounter(subMcoList, "FullColorImpressions", fullColorOffice + fullColorPro + fullColorPres + fullColorMax);
            UpdateImpressionsCounter(subMcoList, "AccentColorOfficeImpressions", accentColorOffice);
            UpdateImpressionsCounter(subMcoList, "FullColorOfficeImpressions", fullColorOffice);
            UpdateImpressionsCounter(subMcoList, "AccentColorProImpressions", accentColorPro);
            UpdateImpressionsCounter(subMcoList, "FullColorProImpressions", fullColorPro);
            UpdateImpressionsCounter(subMcoList, "AccentColorPresImpressions", accentColorPres);
            UpdateImpressionsCounter(subMcoList, "FullColorPresImpressions", fullColorPres);
            UpdateImpressionsCounter(subMcoList, "AccentColorMaxImpressions", accentColorMax);
            UpdateImpressionsCounter(subMcoList, "FullColorMaxImpressions", fullColorMax);
        }

        /// <summary>
        /// Adds only to a counter that already exists in the row; a missing name is skipped, and
        /// the existing value must be a boxed double.
        /// </summary>
        private static void UpdateImpressionsCounter(IEnumerable<Mco> subMcoList, string mcoName, double value)
        {
            var subMco = subMcoList.SingleOrDefault(x => x.Name == mcoName);
            if (subMco != null)
            {
                subMco.Value = (double) subMco.Value + value;
            }
        }

        /// <summary>
        /// Per-row scratch values, written by the switch statement and read by the total and update
        /// steps for the same row.
        /// </summary>
        private double accentColorOffice;
        private double fullColorOffice;
        private double accentColorPro;
        private double fullColorPro;
        private double accentColorPres;
        private double fullColorPres;
        private double accentColorMax;
        private double fullColorMax;
        private string mediaSize = string.Empty;
    }
}
