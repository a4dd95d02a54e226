/*
 * Post-processes MCO device data in three ways: it rewrites the result reasons of not-found and
 * not-supported responses, merges duplicate entries inside collection-valued MCOs, and converts
 * raw device value strings into the values the protocol layer expects. AggregateDuplicateMcos
 * walks each MCO by its ValueType capability and recurses into complex children. It hands each
 * matched pair to ResolveDuplicateMco, which folds the duplicate's value into the kept entry.
 * Duplicates are removed from the parent collections in place, so callers see the result through
 * the same objects. NormalizeMcoValue and NormalizeMcoValueCdm pick a per-field converter from the
 * MCO name.
 */
using log4net;
using log4net.Config;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace McoTranslation.CustomProcessors
{
    /// <summary>
    /// Holds only static members and keeps no state between calls.
    /// </summary>
    internal class CustomProcessorHelpers
    {
        /// <summary>
        /// For each requested name, rebuilds that name's response entries with a remapped reason
        /// and passes them to UpdateMcoResponses; names with no matching response yield an empty
        /// list.
        /// </summary>
        internal static bool MapNotFoundAndNotSupportedMcoResultCodes(McoDeviceResponse mcoDeviceResponse, IEnumerable<string> mcoNames)
        {
            foreach (string mcoName in mcoNames)
            {
                // Builds fresh McoResponseResult objects rather than editing the existing values,
                // keeping the device's result code and replacing only the reason.
                List<KeyValuePair<McoCommonLib.MCObjectModel.Mco, McoResponseResult>> mcoResponses = mcoDeviceResponse.McoResponses.Where(mcoresponse => mcoresponse.Key.Name.Equals(mcoName)).
                    Select(response =>
                    {
                        McoCommonLib.MCObjectModel.Mco mco = response.Key;
                        McoResponseResult mcoResponseResult = new McoResponseResult
                        {
                            ResultCode = response.Value.ResultCode,
                            ResultReason = GetMappedResultReason(response.Value.ResultCode, response.Value.ResultReason)
                        };
                        return new KeyValuePair<Mco, McoResponseResult>(mco, mcoResponseResult);
                    }).ToList();
                // Runs once per name, so a name listed twice is remapped twice; the mapping gives
                // the same result the second time.
                mcoDeviceResponse.UpdateMcoResponses(mcoResponses);
            }
            // No need to return status code.
            return true;
        }

        /// <summary>
        /// MAP the device level result reason to result reason, as OXPd limiations.
        /// </summary>
        /// <param name="resultCode">MCO result code from device</param>
        /// <param name="resultReason">MCO result reason </param>
        /// <returns>A mapped MCO result reason for OXPD</returns>
        private static McoResultReason GetMappedResultReason(McoResultCode resultCode, McoResultReason resultReason)
        {
            // Any code other than the two handled below keeps the device's original reason
            // unchanged.
            McoResultReason mappedResultReason = resultReason;
            switch (resultCode)
            {
                case McoResultCode.McoNotSupported:
                    mappedResultReason = McoResultReason.NotSupportedByFirmware;
                    break;

                case McoResultCode.McoNotFound:
                    mappedResultReason = McoResultReason.NotSupportedByModel;
                    break;
             }
            return mappedResultReason;
        }

        /// <summary>
        /// Aggregate all the duplcate mcos
        /// </summary>
        /// <param name="mcos">List of mcos of complex type</param>
        internal static void AggregateDuplicateMcos(List<Mco> mcos)
        {
            // Null or empty input is a no-op, which also ends the recursion on child lists that
            // hold no complex MCOs.
            if (mcos == null || 0 == mcos.Count)
                return;

            foreach (Mco mco in mcos)
            {
                // Every MCO reached here must carry a ValueType capability, because the cast and
                // switch depend on it.
                ValueType valueType = (ValueType)mco.Metadata.Capabilities["ValueType"];
                switch (valueType)
                {
                    case ValueType.McoCollectionSet:
                        {
                            // Each element of the set is one row of sub-MCOs; the first row is
                            // always kept, and later rows are compared against the rows kept so
                            // far.
                            Collection<List<Mco>> mcoCollectionSet = mco.Value as Collection<List<Mco>>;
                            object selectorMcos = null;
                           // Without a SelectorMcos capability there is no key to compare rows by,
                           // so the set is left as is.
                           if ((null != mcoCollectionSet && mcoCollectionSet.Count() > 0) && (mco.Metadata.Capabilities.TryGetValue("SelectorMcos", out selectorMcos)))
                            {
                                Collection<string> selectors = selectorMcos as Collection<string>;
                                Collection<List<Mco>> selectedCollectionSet = new Collection<List<Mco>>();
                                selectedCollectionSet.Add(mcoCollectionSet.First());
                                for (int selItr = 1; selItr < mcoCollectionSet.Count(); selItr++)
                                {
                                    List<Mco> collection = mcoCollectionSet[selItr];
                                    // A true result means the row matched a kept row on every
                                    // selector and its other values were already merged into that
                                    // row.
                                    if (CheckAndResolveDuplicateMco(selectedCollectionSet, collection, selectors))
                                    {
                                        // Removing the row shifts the later rows down by one, so
                                        // the index steps back to revisit the same position; for
                                        // example, removing row 2 of 4 makes the old row 3 the new
                                        // row 2.
                                        mcoCollectionSet.Remove(collection);
                                        selItr--;
                                        continue;
                                    }
                                    else
                                    {
                                        selectedCollectionSet.Add(collection);
                                    }
                                }
                            }
                        }
                        break;

                    case ValueType.McoCollection:
                        {
                            Collection<Mco> mcoCollection = mco.Value as Collection<Mco>;
                            if (null != mcoCollection)
                            {
                                // The recursive call gets a new list but the same Mco objects, so
                                // merges and removals inside their nested values still reach this
                                // tree.
                                AggregateDuplicateMcos(mcoCollection.Where(x => x.Type == McoType.Complex).ToList());
                                // simpleSubMcos is a separate snapshot, so removing items from
                                // mcoCollection below does not disturb this loop's indexes.
                                List<Mco> simpleSubMcos = mcoCollection.Where(x => x.Type == McoType.Simple).ToList();
                                if (null != simpleSubMcos && simpleSubMcos.Count() > 0)
                                {
                                    Collection<Mco> selectedMcoCollection = new Collection<Mco>();
                                    selectedMcoCollection.Add(simpleSubMcos.First());
                                    for (int mcoItr = 1; mcoItr < simpleSubMcos.Count(); mcoItr++)
                                    {
                                        // Simple entries count as duplicates only when both name
                                        // and value text match; two "Count" entries of 5 merge,
                                        // but 5 and 6 stay separate. Because a duplicate is never
                                        // added to selectedMcoCollection, SingleOrDefault can find
                                        // at most one match here.
                                        Mco duplicateMco = selectedMcoCollection.Where(x => x.Name == simpleSubMcos[mcoItr].Name && x.Value.ToString() == simpleSubMcos[mcoItr].Value.ToString()).SingleOrDefault();
                                        if (duplicateMco != null)
                                        {
                                            // The first occurrence keeps the merged value, and the
                                            // later one is dropped from the real collection; for
                                            // an Integer value type, 5 and 5 become a single entry
                                            // holding 10.
                                            ResolveDuplicateMco(duplicateMco, simpleSubMcos[mcoItr]);
                                            mcoCollection.Remove(simpleSubMcos[mcoItr]);
                                        }
                                        else
                                        {
                                            selectedMcoCollection.Add(simpleSubMcos[mcoItr]);
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    case ValueType.McoSet:
                        {
                            IEnumerable<Mco> mcoSet = mco.Value as IEnumerable<Mco>;
                            if (null != mcoSet)
                            {
                                // Sets are not deduplicated at their own level; only their complex
                                // members are searched for nested collections.
                                AggregateDuplicateMcos(mcoSet.Where(x => x.Type == McoType.Complex).ToList());
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Compares and checks if the set of mcos are duplicate or not based of the selectors.
        /// </summary>
        /// <param name="distinctMcos">Set of distinct mco collections</param>
        /// <param name="mcoCollection">mco collection to be compared against the distinct mcos</param>
        /// <param name="selectors">selector mcos, this holds the set of property names which acts as selectors</param>
        /// <returns></returns>
        private static bool CheckAndResolveDuplicateMco(Collection<List<Mco>> distinctMcos, List<Mco> mcoCollection, Collection<string> selectors)
        {
            // Each kept row is tried in turn, and the first row that matches on all selectors ends
            // the search.
            bool isDuplicate = true;

            foreach (List<Mco> distinctMco in distinctMcos)
            {
                isDuplicate = true;
                // A selector value must appear in the candidate row under the same name with the
                // same ToString text; one miss clears isDuplicate for this kept row.
                foreach (Mco selectorMco in distinctMco.Where(x => selectors.Contains(x.Name)).ToList())
                {
                    IEnumerable<Mco> mcos = mcoCollection.Where(x => x.Name == selectorMco.Name && (x.Value.ToString() == selectorMco.Value.ToString()));
                    if (mcos != null && mcos.Count() > 0)
                    {
                        isDuplicate = isDuplicate && true;
                    }
                    else
                    {
                        isDuplicate = false;
                    }
                }
                if (isDuplicate)
                {
                    // On a match, the non-selector values of the candidate row are folded into the
                    // kept row, so the kept row holds the aggregate.
                    foreach(Mco nonSelMco in distinctMco.Where(x => !selectors.Contains(x.Name)).ToList())
                    {
                        // SingleOrDefault throws InvalidOperationException if the candidate row
                        // has two entries with the same name, so each name is expected at most
                        // once per row.
                        Mco duplicateMco = mcoCollection.Where(x => x.Name == nonSelMco.Name).SingleOrDefault();
                        if (duplicateMco != null)
                        {
                            ResolveDuplicateMco(nonSelMco, duplicateMco);
                        }
                    }
                    break;
                }
            }
            // After a break this is true; otherwise it holds the result for the last kept row
            // tried.
            return isDuplicate;
        }

        /// <summary>
        /// Aggregates the value between the mcos
        /// </summary>
        /// <param name="mco">Mco to keep in device response</param>
        /// <param name="duplicateMco">Mco that needs to be updated with the value of original mco</param>
        private static void ResolveDuplicateMco(Mco mco, Mco duplicateMco)
        {
            // The kept MCO's ValueType decides how the two values combine, and the duplicate's own
            // type is not consulted.
            ValueType valueType = (ValueType)mco.Metadata.Capabilities["ValueType"];
            switch (valueType)
            {
                case ValueType.Double:
                    // Numbers are summed with invariant-culture parsing, so "1.5" and "2.5" give
                    // 4.0 whatever the locale.
                    mco.Value = Convert.ToDouble(mco.Value, CultureInfo.InvariantCulture) + Convert.ToDouble(duplicateMco.Value, CultureInfo.InvariantCulture);
                    break;

                case ValueType.Integer:
                    // Integer values are added the same way; 3 and 4 give 7.
                    mco.Value = Convert.ToInt32(mco.Value, CultureInfo.InvariantCulture) + Convert.ToInt32(duplicateMco.Value, CultureInfo.InvariantCulture);
                    break;

                case ValueType.String:
                    // Strings are concatenated in order, kept value first; "ab" and "cd" give
                    // "abcd". A null kept value adds nothing.
                    mco.Value = mco.Value?.ToString() + duplicateMco.Value.ToString();
                    break;

                case ValueType.Enumeration:
                case ValueType.McoCollection:
                case ValueType.McoCollectionSet:
                case ValueType.McoSet:
                case ValueType.Unknown:
                case ValueType.Bool:
                case ValueType.Date:
                case ValueType.EmailAddress:
                case ValueType.Hex:
                case ValueType.Hexstring:
                case ValueType.IPAddress:
                case ValueType.Password:
                case ValueType.Pin:
                case ValueType.Port:
                case ValueType.Server:
                case ValueType.Uri:
                case ValueType.X509Certificate:
                case ValueType.X509CertificateCer:
                case ValueType.X509CertificatePfx:
                    // Values of all other listed types cannot be combined, so the later
                    // duplicate's value replaces the kept one.
                    mco.Value = duplicateMco.Value;
                    break;

                // A ValueType not named above leaves the kept value as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Convert device MCO value value to McoProtocol value based on the attribute name.
        /// </summary>
        internal static object NormalizeMcoValue(string mcoName, string deviceValue)
        {
            // Names are matched exactly and case-sensitively; a null or unlisted name returns the
            // device string unchanged.
            if (mcoName != null)
            {
                switch (mcoName)
                {
                    case "ConsumableType":
                       
                        return NormalizeConsumableTypeValue(deviceValue);

                    case "Date":
                       
                        return NormalizeDateValue(deviceValue);

                    case "Markercolor":

                        return NormalizedMarkerColorValue(deviceValue);

                    case "Level":
                    case "ConsumableLowThreshold":

                        // These fields become doubles parsed with the invariant culture, so "12.5"
                        // gives 12.5; text that is not a number throws FormatException.
                        return Convert.ToDouble(deviceValue, CultureInfo.InvariantCulture);

                    case "EstimatedPagesRemaining":
                    case "CartridgePagesPrinted":
                    case "MaxCapacity":
                    case "Value":

                        // These fields become Int32; "12.5" or values beyond the Int32 range throw
                        // instead of rounding.
                        return Convert.ToInt32(deviceValue, CultureInfo.InvariantCulture);
                }
            }

            return deviceValue;
        }

        /// <summary>
        /// Convert device consumable type value to McoProtocol ConsumableType enumeration value.
        /// </summary>
        private static string NormalizeConsumableTypeValue(string deviceValue)
        {
            // Normalize ConsumableType to the enumeration value for McoProtocol ConsumableList type page.
            switch (deviceValue)
            {
                // Matching is case-sensitive, so "MaintenanceKit" maps to "adfMaintKit" while
                // "maintenanceKit" stays as it is. Several device spellings collapse to one value;
                // for example, "toner" becomes "tonerCartridge" and "CyanDrum" becomes
                // "imageDrum".
                case "adfMaintKit":
                case "MaintenanceKit":
                    return "adfMaintKit";

                case "adfRollerMaintenance":
                case "RollerKit":
                    return "adfRollerMaintenance";

                case "cleaner":
                case "CleaningKit":
                    return "cleaner";

                case "fuser":
                case "Fuser":
                    return "fuser";

                case "imageCleaningKit":
                    return "imageCleaningKit";

                case "imageDrum":
                case "BlackDrum":
                case "CyanDrum":
                case "MagentaDrum":
                case "YellowDrum":
                    return "imageDrum";

                case "imageFuserKit":
                    return "imageFuserKit";

                case "imageRollerKit":
                    return "imageRollerKit";

                case "imageTransferKit":
                case "Transfer":
                    return "imageTransferKit";

                case "ink":
                case "inkCartridge":
                    return "inkCartridge";

                case "inkCollectionUnit":
                    return "inkCollectionUnit";

                case "inkRibbon":
                    return "inkRibbon";

                case "labelCartridge":
                    return "labelCartridge";

                case "maintenanceCartridge":
                    return "maintenanceCartridge";

                case "maintenanceKit":
                    return "maintenanceKit";

                case "preventiveMaintenanceKit":
                    return "preventiveMaintenanceKit";

                case "printhead":
                    return "printhead";

                case "stapleCartridge":
                    return "stapleCartridge";

                case "toner":
                case "tonerCartridge":
                    return "tonerCartridge";

                case "tonerCollectionUnit":
                case "CollectionUnit":
                    return "tonerCollectionUnit";

                case "introInkSupply":
                    return "introInkSupply";

                case "introInkCartridge":
                    return "introInkCartridge";

                case "introPrinthead":
                    return "introPrinthead";
            }

            // Unrecognised consumable types pass through unchanged rather than failing.
            return deviceValue;
        }

        /// <summary>
        /// Convert device date value to McoProtocol DateTime value in the format (YYYY-MM-DD)
        /// </summary>
        private static string NormalizeDateValue(string deviceValue)
        {

            long deviceEpochValue = 0;
            // Only whole-number input is treated as a date; anything else is returned as it came
            // in.
            if (long.TryParse(deviceValue, out deviceEpochValue))
            {
                // Each unit of the device value is scaled by 10,000 ticks, so the value is read as
                // milliseconds, and a fixed tick offset is added. A value whose result falls
                // outside DateTime's range makes the constructor throw
                // ArgumentOutOfRangeException.
                long ticks = (deviceEpochValue * 10000 + 621355968000000000);
                DateTime date = new DateTime(ticks);
                // Only the calendar date is kept; the time of day is dropped.
                return date.ToString("yyyy-MM-dd");
            }
            else
            {
                return deviceValue;
            }
        }    

        /// <summary>
        /// convert device markercolor value to markercolor enum value in Snmp protocol file
        /// </summary>
        /// <param name="deviceValue">value of markercolor returned from cdm
        /// <para>C - cyan</para>
        /// <para>G - gold</para>
        /// <para>K - black</para>
        /// <para>M - magenta</para>
        /// <para>R - orange</para>
        /// <para>Y - yellow</para>
        /// </param>
        /// <returns>markercolor enum value as in protocol file</returns>
        private static string NormalizedMarkerColorValue(string deviceValue)
        {
            // Only the four letters C, M, Y and K are translated; the match is case-sensitive, so
            // "c" is not translated.
            switch (deviceValue)
            {
                case "C":
                    {
                        return "Cyan";
                    }
                case "M":
                    {
                        return "Magenta";
                    }
                case "Y":
                    {
                        return "Yellow";
                    }
                case "K":
                    {
                        return "Black";
                    }
                // Other codes, such as G or R, are passed through unchanged.
                default:
                    {
                        return deviceValue;
                    }
            }
        }
        /// <summary>
        /// Convert device date value to McoProtocol DateTime value in the format (YYYY-MM-DD)
        /// </summary>
        private static string NormalizeDateValueCdm(string deviceValue)
        {
            // Parses with the current culture, so the accepted input formats depend on the host's
            // locale; null or unparseable text throws rather than falling back to the raw value.
            return DateTime.Parse(deviceValue).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Convert device MCO value value to McoProtocol value based on the attribute name.
        /// </summary>
        internal static object NormalizeMcoValueCdm(string mcoName, string deviceValue)
        {
            // Unlike NormalizeMcoValue, this variant does no numeric conversion and returns
            // strings for every name.
            if (mcoName != null)
            {
                switch (mcoName)
                {
                    case "Date":

                        return NormalizeDateValueCdm(deviceValue);

                    case "Markercolor":

                        return NormalizedMarkerColorValue(deviceValue);

                    // LastUsedDate is reduced to its date part in the same way as Date.
                    case "LastUsedDate":

                        return NormalizeDateValueCdm(deviceValue);
                }
            }

            // Names other than the three above, and a null name, return the device value
            // unchanged.
            return deviceValue;
        }          
    }
}
