/*
 * Reads the per-quality impression counters (Draft, Normal, Best, Marvelous) held under the
 * "MCMA4EquivalentImpressionsCounts" entry of a device response, adds up each group of four, and
 * writes the eight totals back into that entry's own sub-MCO list. Process is the entry point: it
 * runs the work and turns any exception into a log line and a false result. The parsing loop fills
 * the instance fields, and the summing step then reads them, so the two steps must run in that
 * order. The fields start at zero and are never reset, so a second call on the same instance keeps
 * earlier values for any counter missing from the later list.
 */
using System;
using System.Linq;
using System.Globalization;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using System.Collections.Generic;

namespace McoTranslation.CustomProcessors.MCMA4EquivalentImpressionsCounts
{
    public class McmA4EicMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Set only by the Copy accent-color cases in the switch; each stays 0 when its sub-MCO is
        /// absent, so it adds nothing to the Copy accent total.
        /// </summary>
        double caccentColorDraft = 0;
        double caccentColorNormal = 0;
        double caccentColorBest = 0;
        double caccentColorMarvelous = 0;

        double cfullColorNormal = 0;
        double cfullColorDraft = 0;
        double cfullColorBest = 0;
        double cfullColorMarvelous = 0;

        /// <summary>
        /// The p-prefixed fields are set only by the PrintOther cases, the f-prefixed ones by the
        /// FaxIn cases and the i-prefixed ones by the plain Impressions cases.
        /// </summary>
        double paccentColorDraft = 0;
        double paccentColorNormal = 0;
        double paccentColorBest = 0;
        double paccentColorMarvelous = 0;

        double pfullColorNormal = 0;
        double pfullColorDraft = 0;
        double pfullColorBest = 0;
        double pfullColorMarvelous = 0;

        double faccentColorDraft = 0;
        double faccentColorNormal = 0;
        double faccentColorBest = 0;
        double faccentColorMarvelous = 0;

        double ffullColorNormal = 0;
        double ffullColorDraft = 0;
        double ffullColorBest = 0;
        double ffullColorMarvelous = 0;

        double iaccentColorDraft = 0;
        double iaccentColorNormal = 0;
        double iaccentColorBest = 0;
        double iaccentColorMarvelous = 0;

        double ifullColorNormal = 0;
        double ifullColorDraft = 0;
        double ifullColorBest = 0;
        double ifullColorMarvelous = 0;


        /// <summary>
        /// Adds no state of its own; the response it is given is read through the mcoResponse
        /// member in both methods below.
        /// </summary>
        public McmA4EicMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : 
            base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// The mcoName argument is used only in the failure log; the entry that gets processed is
        /// always the fixed "MCMA4EquivalentImpressionsCounts" one.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                return ProcessMcmA4EquivalentImpressionsCounts(mcoName);
            }
            catch (Exception ex)
            {
                // The null-conditional accesses keep a missing ResolvedDeviceInformation from
                // throwing a second exception while the first one is being logged.
                EapNetworkLib.EapLog.McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}" +
                    $", serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}" +
                    $", processor={this.GetType().Name}" +
                    $", item={mcoName}" +
                    $", exception={ex.GetType().Name}" +
                    $", exception message={ex.Message}");

                // A parse failure throws before any total is written, so the list is unchanged. A
                // later failure in UpdateImpressionsCounter can leave earlier totals already
                // written.
                return false;
            }
        }
        /// <summary>
        /// Takes the first key whose Name matches and uses its Value as the list. The same list
        /// object is both read and changed in place, so the totals show up in the response itself.
        /// </summary>
        private bool ProcessMcmA4EquivalentImpressionsCounts(string mcoName)
        {
            // Get the MCO list for the MCM 
            var subMcoList = mcoResponse.McoResponses.Keys.FirstOrDefault(x => x.Name == "MCMA4EquivalentImpressionsCounts")?.Value as List<Mco>;

            // Covers both a missing entry and a Value that is not a List<Mco>. Either case counts
            // as success, and nothing is changed.
            if (subMcoList == null) return true;


            // Names that match no case are skipped. If a name appears twice, the later value wins.
            foreach (Mco subMco in subMcoList)
            {
                switch (subMco.Name)
                {
                    case "CopyImpressionsAccentColorDraftImpressions":
                        // InvariantCulture makes "12.5" parse the same way on every machine
                        // locale. A null Value becomes 0. A non-numeric string throws
                        // FormatException, which Process catches, and the method then returns
                        // false.
                        caccentColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsAccentColorNormalImpressions":
                        caccentColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsAccentColorBestImpressions":
                        caccentColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsAccentColorMarvelousImpressions":
                        caccentColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsFullColorNormalImpressions":
                        cfullColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsFullColorDraftImpressions":
                        cfullColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsFullColorBestImpressions":
                        cfullColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "CopyImpressionsFullColorMarvelousImpressions":
                        cfullColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsAccentColorDraftImpressions":
                        paccentColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsAccentColorNormalImpressions":
                        paccentColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsAccentColorBestImpressions":
                        paccentColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsAccentColorMarvelousImpressions":
                        paccentColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsFullColorNormalImpressions":
                        pfullColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsFullColorDraftImpressions":
                        pfullColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsFullColorBestImpressions":
                        pfullColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "PrintOtherImpressionsFullColorMarvelousImpressions":
                        pfullColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsAccentColorDraftImpressions":
                        iaccentColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsAccentColorNormalImpressions":
                        iaccentColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsAccentColorBestImpressions":
                        iaccentColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsAccentColorMarvelousImpressions":
                        iaccentColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsFullColorNormalImpressions":
                        ifullColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsFullColorDraftImpressions":
                        ifullColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsFullColorBestImpressions":
                        ifullColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "ImpressionsFullColorMarvelousImpressions":
                        ifullColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsAccentColorDraftImpressions":
                        faccentColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsAccentColorNormalImpressions":
                        faccentColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsAccentColorBestImpressions":
                        faccentColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsAccentColorMarvelousImpressions":
                        faccentColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsFullColorNormalImpressions":
                        ffullColorNormal =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsFullColorDraftImpressions":
                        ffullColorDraft =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsFullColorBestImpressions":
                        ffullColorBest =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                    case "FaxInImpressionsFullColorMarvelousImpressions":
                        ffullColorMarvelous =
                            Convert.ToDouble(subMco.Value, CultureInfo.InvariantCulture);
                        break;
                }
            }

            // Each total is the sum of its four quality counters. For example, Draft 10, Normal
            // 20, Best 0 and Marvelous 5 gives 35. These calls run after the foreach has finished,
            // so adding entries to the list here does not change the list while it is being
            // iterated.
            UpdateImpressionsCounter(subMcoList, "CopyImpressionsAccentColorImpressions", caccentColorDraft + caccentColorNormal + caccentColorBest + caccentColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "CopyImpressionsFullColorImpressions", cfullColorNormal + cfullColorDraft + cfullColorBest + cfullColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "FaxInImpressionsAccentColorImpressions", faccentColorDraft + faccentColorNormal + faccentColorBest + faccentColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "FaxInImpressionsFullColorImpressions", ffullColorNormal + ffullColorDraft + ffullColorBest + ffullColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "ImpressionsAccentColorImpressions", iaccentColorDraft + iaccentColorNormal + iaccentColorBest + iaccentColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "ImpressionsFullColorImpressions", ifullColorNormal + ifullColorDraft + ifullColorBest + ifullColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "PrintOtherImpressionsAccentColorImpressions", paccentColorDraft + paccentColorNormal + paccentColorBest + paccentColorMarvelous);
            UpdateImpressionsCounter(subMcoList, "PrintOtherImpressionsFullColorImpressions", pfullColorNormal + pfullColorDraft + pfullColorBest + pfullColorMarvelous);

            return true;
        }

        /// <summary>
        /// Updates or creates the entry named mcoName so that it holds value, and makes sure it has
        /// metadata.
        /// </summary>
        private void UpdateImpressionsCounter(ICollection<Mco> subMcoList, string mcoName, double value)
        {
            // SingleOrDefault throws InvalidOperationException if two entries share the name.
            // Process catches that and returns false.
            var impressionMco = subMcoList?.SingleOrDefault(x => x.Name == mcoName);

            if (impressionMco == null)
            {
                // When the entry is absent and the total is zero, nothing is added, so zero totals
                // do not create new entries.
                if (!value.Equals(0))
                {
                    // The new entry is created with McoType.Simple and holds the total as a
                    // double.
                    subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                    // Fills in metadata for every entry in the list that lacks it, not only the
                    // one just added. So the input counters parsed above can also gain metadata
                    // here.
                    foreach (var subMco in subMcoList)
                    {
                        if (subMco.Metadata == null)
                        {
                            subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                        }
                    }
                }
            }
            else
            {
                // An existing entry is overwritten even when the total is zero, which differs from
                // the absent case above.
                impressionMco.Value = value;
                // if metadata is empty, create one
                if (impressionMco.Metadata == null)
                {
                    // Metadata that already exists is kept as is, even though the value has just
                    // changed.
                    impressionMco.Metadata = ReturnMetadata.GetMetaDataForDouble(impressionMco);
                }
            }
        }
    }

}
