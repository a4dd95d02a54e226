/*
 * Rebuilds the totals of a TIC MCO from the per-media-size counts in a device response. Three
 * internal entry points differ only in whether they build a FixedPointToDoubleMcoResponseProcessor
 * and pass it on. Each one calls McoResponseProcessor, traces any exception and turns it into a
 * false result. McoResponseProcessor first finds the requested root MCO, whose List<Mco> value
 * holds the target entries, then reads the ImpressionsCountsByMediaSize entry of the same
 * response. For each child group it sums four count categories over the detail rows, filtered by
 * MediaSizeName when mcoName names the small or large totals. It then assigns the sums to the root
 * entries whose names join the group name and the category, so the new values land in the objects
 * held by mcoResponse.
 */
namespace McoTranslation.CustomProcessors.TotalImpressionsCounts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;

    using MelteRo;

    using McoCommonLib.MCObjectModel;

    using McoTranslation.Message;
    using McoTranslation.Utility;

    /// <summary>
    /// TIC MCO post procession
    /// </summary>
    public class ImpressionsCountsMcoHelper
    {
        /// <summary>
        /// Post processor for TIC MCO for enterprise device
        /// </summary>
        /// <param name="mcoName">Requested MCO name</param>
        /// <param name="mcoResponse">MCO response</param>
        /// <param name="operationType">Operation type</param>
        /// <returns>True: post procession success; False: post procession is failure</returns>
        internal static bool TicMcoResponseProcessorForEnterprise(string mcoName, McoDeviceResponse mcoResponse, RequestOperationType operationType)
        {
            // Any exception from building the processor or from McoResponseProcessor is caught
            // below and reported as false rather than escaping to the caller, including conversion
            // or lookup failures deep in the walk.
            try
            {
                // Only the enterprise path builds this processor. Its presence makes
                // McoResponseProcessor require a usable root list and a non-empty
                // ImpressionsCountsByMediaSize list before summing, and its Process result can
                // stop the work.
                FixedPointToDoubleMcoResponseProcessor impressionsProcessor = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, operationType);

                McoResponseProcessor(mcoName, mcoResponse, impressionsProcessor);

                // True only means no exception was thrown; a run that stopped early at one of the
                // break checks inside McoResponseProcessor still reports success.
                return true;
            }
            catch (Exception e)
            {
                // The exception is formatted with the invariant culture, and its ToString text
                // includes the stack trace; operationType does not appear in the message.
                System.Diagnostics.Trace.TraceError(string.Format(CultureInfo.InvariantCulture, "Expection is thrown in {0} post procession {1}", mcoName, e));
                return false;
            }
        }

        /// <summary>
        /// Post processor for TIC MCO for distributed enterprise device
        /// </summary>
        /// <param name="mcoName">Requested MCO name</param>
        /// <param name="mcoResponse">MCO response</param>
        /// <param name="operationType">Operation type</param>
        /// <returns>True: post procession success; False: post procession is failure</returns>
        internal static bool TicMcoResponseProcessorForDistributedEnterprise(string mcoName, McoDeviceResponse mcoResponse, RequestOperationType operationType)
        {
            try
            {
                // Passing null skips the Process call and the guards on the root list and on an
                // empty ImpressionsCountsByMediaSize list; operationType is not used on this path.
                McoResponseProcessor(mcoName, mcoResponse, null);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(string.Format(CultureInfo.InvariantCulture, "Expection is thrown in {0} post procession {1}", mcoName, e));
                return false;
            }
        }

        /// <summary>
        /// Post processor for TIC MCO for MPS device
        /// </summary>
        /// <param name="mcoName">Requested MCO name</param>
        /// <param name="mcoResponse">MCO response</param>
        /// <param name="operationType">Operation type</param>
        /// <returns>True: post procession success; False: post procession is failure</returns>
        internal static bool TicMcoResponseProcessorForEnterpriseLegacy(string mcoName, McoDeviceResponse mcoResponse, RequestOperationType operationType)
        {
            try
            {
                // Same call as the distributed enterprise path: no processor is passed, and
                // operationType goes unused.
                McoResponseProcessor(mcoName, mcoResponse, null);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(string.Format(CultureInfo.InvariantCulture, "Expection is thrown in {0} post procession {1}", mcoName, e));
                return false;
            }
        }

        /// <summary>
        /// Post processor for TIC MCOs
        /// </summary>
        /// <param name="mcoName">Requested MCO name</param>
        /// <param name="mcoResponse">MCO response</param>
        /// <param name="impressionsProcessor">Post processor</param>
        private static void McoResponseProcessor(string mcoName, McoDeviceResponse mcoResponse, FixedPointToDoubleMcoResponseProcessor impressionsProcessor)
        {
            // Stays null when no key matches mcoName with a List<Mco> value.
            List<Mco> impressionsOctets = null;

            // Find the Impressions root MCO, which is used during congregating process
            foreach (Mco mco in mcoResponse.McoResponses.Keys.ToList())
            {
                // Names are matched ignoring case. The keys are copied to a list first, so the
                // loop does not walk the live key collection while UpdateMcoResponse is called.
                if (string.Compare(mco.Name, mcoName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A matching key whose value is missing or of another type is marked as not
                    // supported by firmware. The search then goes on, so a later matching key with
                    // a list can still become the root.
                    if ((mco.Value == null) || !(mco.Value is List<Mco>))
                    {
                        mcoResponse.UpdateMcoResponse(
                            mco,
                                new McoResponseResult()
                                {
                                    ResultCode = McoResultCode.McoNotSupported,
                                    ResultReason = McoResultReason.NotSupportedByFirmware
                                });
                    }
                    else
                    {
                        // The first matching key with a List<Mco> value wins. Its entries are the
                        // objects whose Value fields are overwritten later.
                        impressionsOctets = mco.Value as List<Mco>;
                        break;
                    }
                }
            }

            // Process MCO response value
            foreach (Mco mco in mcoResponse.McoResponses.Keys.ToList())
            {
                // Only the first key named ImpressionsCountsByMediaSize (case ignored) is handled;
                // the break at the end of this block stops the loop after it.
                if (string.Compare(mco.Name, "ImpressionsCountsByMediaSize", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A null value ends processing, and the root entries keep the values the
                    // device sent.
                    if (mco.Value == null)
                    {
                        break;
                    }

                    // Process receives only the key name. When it returns false, nothing is summed
                    // and the root keeps its original values.
                    if ((impressionsProcessor != null) && !impressionsProcessor.Process(mco.Name))
                    {
                        break;
                    }

                    // These guards apply only when a processor was given.
                    if ((impressionsProcessor != null) && ((impressionsOctets == null) || (mco.Value == null) || ((mco.Value as List<Mco>).Count == 0)))
                    {
                        break;
                    }

                    // Each child of the by-media-size list is one group, such as Impressions or
                    // CopyImpressions, and is summed and written on its own.
                    foreach (Mco impressionsByMediaSizeMco in mco.Value as List<Mco>)
                    {
                        // The four sums restart at zero for every group, so counts from one group
                        // never carry into the next.
                        double totalImpressions = 0;
                        double colorImpressions = 0;
                        double monochromeImpressions = 0;
                        double blankSides = 0;

                        // A child whose value is not a non-empty Collection<List<Mco>> is skipped
                        // entirely, and the matching root entries keep their old values.
                        Collection<List<Mco>> impressionsdetails = impressionsByMediaSizeMco.Value as Collection<List<Mco>>;
                        if (impressionsdetails != null && impressionsdetails.Count > 0)
                        {
                            // Each inner list is one detail row, holding a MediaSizeName entry and
                            // the count entries for that size.
                            foreach (List<Mco> impressionsDetail in impressionsdetails)
                            {
                                // MediaSize MCO value check for TotalSmallImpressionsCounts
                                MediaSize mediaSize = MediaSize.Small;
                                // For TotalSmallImpressionsCounts a row counts only if
                                // McoHelper.GetMediaSize can parse its MediaSizeName to a size
                                // other than Large. Rows with a missing or unparseable size are
                                // dropped rather than counted.
                                if (string.Compare(mcoName, "TotalSmallImpressionsCounts", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // SingleOrDefault throws if a row holds more than one
                                    // MediaSizeName entry; that exception ends the whole run and
                                    // the entry point returns false.
                                    Mco sizeMco = impressionsDetail.SingleOrDefault(m => m.Name == "MediaSizeName");
                                    if (sizeMco == null || sizeMco.Value == null || !McoHelper.GetMediaSize(sizeMco.Value.ToString(), out mediaSize) || mediaSize == MediaSize.Large)
                                    {
                                        continue;
                                    }
                                }

                                // MediaSize MCO value check for TotalLargeImpressionsCounts
                                if (string.Compare(mcoName, "TotalLargeImpressionsCounts", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    Mco sizeMco = impressionsDetail.SingleOrDefault(m => m.Name == "MediaSizeName");
                                    // For TotalLargeImpressionsCounts a row is dropped only when
                                    // its size is missing or unparseable, and the parsed size is
                                    // not compared here. For any other mcoName every row is
                                    // counted.
                                    if (sizeMco == null || sizeMco.Value == null || !McoHelper.GetMediaSize(sizeMco.Value.ToString(), out mediaSize))
                                    {
                                        continue;
                                    }
                                }

                                // Name tests are ordinal and case sensitive, and an entry matching
                                // none of the four names is ignored.
                                foreach (Mco impressionsCountCategoryMco in impressionsDetail)
                                {
                                    if (impressionsCountCategoryMco.Name.Equals("TotalImpressions"))
                                    {
                                        totalImpressions = totalImpressions + Convert.ToDouble(impressionsCountCategoryMco.Value, CultureInfo.InvariantCulture);
                                    }

                                    if (impressionsCountCategoryMco.Name.Equals("ColorImpressions"))
                                    {
                                        colorImpressions = colorImpressions + Convert.ToDouble(impressionsCountCategoryMco.Value, CultureInfo.InvariantCulture);
                                    }

                                    if (impressionsCountCategoryMco.Name.Equals("MonochromeImpressions"))
                                    {
                                        monochromeImpressions = monochromeImpressions + Convert.ToDouble(impressionsCountCategoryMco.Value, CultureInfo.InvariantCulture);
                                    }

                                    if (impressionsCountCategoryMco.Name.Equals("BlankSides"))
                                    {
                                        blankSides = blankSides + Convert.ToDouble(impressionsCountCategoryMco.Value, CultureInfo.InvariantCulture);
                                    }
                                }
                            }

                            // The group name, compared case sensitively, picks the prefix of the
                            // root entries to update. Each sum is assigned, not added, to the
                            // first root entry named prefix plus category, and a missing entry is
                            // simply skipped.
                            switch (impressionsByMediaSizeMco.Name)
                            {
                                // Example: sums of 150 total, 100 monochrome, 50 color and 2 blank
                                // sides set ImpressionsTotalImpressions to 150,
                                // ImpressionsMonochromeImpressions to 100,
                                // ImpressionsColorImpressions to 50 and ImpressionsBlankSides to
                                // 2.
                                case "Impressions":
                                    // Update root TIC MCO
                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsTotalImpressions")) != null)
                                    {
                                        // The entry's Value becomes the double sum, replacing the
                                        // value the device reported.
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsTotalImpressions")).Value = totalImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsMonochromeImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsMonochromeImpressions")).Value = monochromeImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsColorImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsColorImpressions")).Value = colorImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsBlankSides")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("ImpressionsBlankSides")).Value = blankSides;
                                    }

                                    break;
                                // The same four assignments go to the
                                // PrintOtherImpressions-prefixed entries. If two groups share a
                                // name, the later group overwrites the earlier sums.
                                case "PrintOtherImpressions":
                                    // Update the PrintOtherImpressions branch of TIC MCO
                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsTotalImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsTotalImpressions")).Value = totalImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsMonochromeImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsMonochromeImpressions")).Value = monochromeImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsColorImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsColorImpressions")).Value = colorImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsBlankSides")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("PrintOtherImpressionsBlankSides")).Value = blankSides;
                                    }

                                    break;
                                // The CopyImpressions group writes its sums to the
                                // CopyImpressions-prefixed root entries in the same way.
                                case "CopyImpressions":
                                    // Update the CopyImpressions branch of TIC MCO
                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsTotalImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsTotalImpressions")).Value = totalImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsMonochromeImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsMonochromeImpressions")).Value = monochromeImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsColorImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsColorImpressions")).Value = colorImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsBlankSides")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("CopyImpressionsBlankSides")).Value = blankSides;
                                    }

                                    break;
                                // The FaxInImpressions group writes its sums to the
                                // FaxInImpressions-prefixed root entries in the same way.
                                case "FaxInImpressions":
                                    // Update the FaxInImpressions MCO of TIC MCO
                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsTotalImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsTotalImpressions")).Value = totalImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsMonochromeImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsMonochromeImpressions")).Value = monochromeImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsColorImpressions")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsColorImpressions")).Value = colorImpressions;
                                    }

                                    if (impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsBlankSides")) != null)
                                    {
                                        impressionsOctets.FirstOrDefault(a => a.Name.Equals("FaxInImpressionsBlankSides")).Value = blankSides;
                                    }

                                    break;
                                // Any other group name is summed but written nowhere.
                                default:
                                    break;
                            }
                        }
                    }

                    // Stops after the first ImpressionsCountsByMediaSize key, whether or not any
                    // group was written.
                    break;
                }
            }
        }
    }
}
