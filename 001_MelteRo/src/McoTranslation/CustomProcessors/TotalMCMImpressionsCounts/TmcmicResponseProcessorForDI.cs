/*
 * Turns the McmImpressionsCountsByMediaSize response into per-category totals, stored as sub-items
 * of the requested item. Process wraps the whole pass. When anything throws, it logs the device
 * model, serial, processor, item and exception, and returns false.
 * ProcessMcmImpressionCountsByMediaType sums eight accent and full color counters over all
 * media-size rows of each category entry into shared fields. It hands them to
 * AssignValuesAllImpressions for four known category names, then zeroes the fields before the next
 * entry. UpdateImpressionsCounter overwrites or appends each named sub-item. The
 * McmImpressionsCountsByMediaSize item, which the request processors add to the request, is
 * removed at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using static EapNetworkLib.EapLog;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using MelteRo;

namespace McoTranslation.CustomProcessors.TotalMCMImpressionsCounts
{
    public class TmcmicResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Running totals for one category entry. They are filled by the summing loop, read by
        /// AssignValuesAllImpressions and zeroed after every entry, so counts never carry from one
        /// entry to the next.
        /// </summary>
        private double accentColorOfficeImpressions;
        private double accentColorProImpressions;
        private double accentColorPresImpressions;
        private double accentColorMaxImpressions;
        private double fullColorOfficeImpressions;
        private double fullColorProImpressions;
        private double fullColorPresImpressions;
        private double fullColorMaxImpressions;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcoResponse"> result of mco operation(s) </param>
        /// <param name="operationType"> The operation type to request to the device. </param>
        public TmcmicResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Default process method, it should be implemented if there is a custom in response processor.
        /// </summary>
        /// <param name="mcoName"> mco name </param>
        public override bool Process(string mcoName)
        {
            try
            {
                return ProcessMcmImpressionCountsByMediaType(mcoName);
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, " +
                                         $"processor={GetType().Name}, item={mcoName}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }
        }

        private bool ProcessMcmImpressionCountsByMediaType(string mcoName)
        {
            // SingleOrDefault throws when two keys share mcoName, and Process reports that as
            // false. With no match the value is null, so subMco stays null; it is also null when
            // the value is not a List<Mco>.
            var parentMco = mcoResponse?.McoResponses?.Keys?.SingleOrDefault(a=>a.Name.Equals(mcoName))?.Value;
            List<Mco> subMco = parentMco as List<Mco>;

            // Extract McmImpressionsCountsByMediaSize as a single mcoResponse
            var mco = mcoResponse?.McoResponses?.Keys?.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");

            //Iterate for all McmImpressionsCountsByMediaSize entity and extract data
            List<Mco> McmImpressionsCountsList = mco?.Value as List<Mco>;

            // Covers both a missing McmImpressionsCountsByMediaSize key and a value of another
            // type. Nothing is summed, the item is removed from the response and the call still
            // returns true.
            if (McmImpressionsCountsList == null)
            {
                mcoResponse.RemoveMcoResponse(mco);
                return true;
            }

            foreach (Mco McmImpressionsCounts in McmImpressionsCountsList)
            {
                // Each entry's value must be a Collection<List<Mco>>, one list per media size. Any
                // other value makes this foreach throw on null, which Process turns into false.
                foreach (List<Mco> etry in McmImpressionsCounts.Value as Collection<List<Mco>>)
                {
                    foreach (Mco Impressions in etry)
                    {
                        // Names not listed are ignored. Values are converted with the invariant
                        // culture, so a text value such as "12.5" parses the same under any
                        // machine locale. Values are summed across rows, so rows with
                        // AccentColorProImpressions 10 and 5 give 15.
                        switch (Impressions.Name)
                        {
                            case "AccentColorProImpressions":
                                accentColorProImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "FullColorProImpressions":
                                fullColorProImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "AccentColorPresImpressions":
                                accentColorPresImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "FullColorPresImpressions":
                                fullColorPresImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "AccentColorMaxImpressions":
                                accentColorMaxImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "FullColorMaxImpressions":
                                fullColorMaxImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "AccentColorOfficeImpressions":
                                accentColorOfficeImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                            case "FullColorOfficeImpressions":
                                fullColorOfficeImpressions += Convert.ToDouble(Impressions.Value, CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
                // Only these four entry names are written out; totals gathered for any other entry
                // are thrown away by the reset below.
                if (McmImpressionsCounts.Name.Equals("CopyImpressions"))
                {
                    AssignValuesAllImpressions(subMco, "CopyImpressions");
                }
                else if (McmImpressionsCounts.Name.Equals("PrintOtherImpressions"))
                {
                    AssignValuesAllImpressions(subMco, "PrintOtherImpressions");
                }
                else if (McmImpressionsCounts.Name.Equals("FaxInImpressions"))
                {
                    AssignValuesAllImpressions(subMco, "FaxInImpressions");
                }
                else if (McmImpressionsCounts.Name.Equals("Impressions"))
                {
                    AssignValuesAllImpressions(subMco, "Impressions");
                }
                //reset values after each node
                accentColorOfficeImpressions = 0;
                // Skipping the reset would fold one category's counts into the next category's
                // totals.
                accentColorProImpressions = 0;
                accentColorPresImpressions = 0;
                accentColorMaxImpressions = 0;
                fullColorOfficeImpressions = 0;
                fullColorProImpressions = 0;
                fullColorPresImpressions = 0;
                fullColorMaxImpressions = 0;
            }
            // Drops the McmImpressionsCountsByMediaSize entry from the response once its counts
            // have been copied into sub-items.
            mcoResponse.RemoveMcoResponse(mco);
            return true;
        }


        /// <summary>
        /// Writes ten sub-items, each named by prefixing subMcoName, for example
        /// CopyImpressionsFullColorMaxImpressions. The last two are sums of the four accent or the
        /// four full color fields: Office 1, Pro 2, Pres 3 and Max 4 give
        /// CopyImpressionsAccentColorImpressions 10. Any other subMcoName writes nothing.
        /// </summary>
        private void AssignValuesAllImpressions(List<Mco> asubMco, string subMcoName)
        {
            if (subMcoName.Equals("CopyImpressions") || subMcoName.Equals("PrintOtherImpressions") || subMcoName.Equals("FaxInImpressions") || subMcoName.Equals("Impressions"))
            {
                UpdateImpressionsCounter(asubMco, subMcoName + "AccentColorOfficeImpressions", accentColorOfficeImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "AccentColorProImpressions", accentColorProImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "AccentColorPresImpressions", accentColorPresImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "AccentColorMaxImpressions", accentColorMaxImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "FullColorOfficeImpressions", fullColorOfficeImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "FullColorProImpressions", fullColorProImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "FullColorPresImpressions", fullColorPresImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "FullColorMaxImpressions", fullColorMaxImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "AccentColorImpressions", accentColorOfficeImpressions + accentColorMaxImpressions + accentColorPresImpressions + accentColorProImpressions);
                UpdateImpressionsCounter(asubMco, subMcoName + "FullColorImpressions", fullColorOfficeImpressions + fullColorMaxImpressions + fullColorPresImpressions + fullColorProImpressions);
            }
        }

        /// <summary>
        /// Method that updates Impressions counter values.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, double value)
        {
            // Where throws ArgumentNullException when subMcoList is null, as happens when the
            // requested item's value was not a List<Mco>. SingleOrDefault also throws if the name
            // occurs twice.
            var currentSubMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (currentSubMco == null)
            {
                // After appending, every item in the list that still lacks metadata, including
                // this new one, gets metadata from ReturnMetadata.GetMetaDataForDouble.
                subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                // Assign namespace for new created subMco
                foreach (Mco mco in subMcoList)
                {
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
            else
            {
                // An existing item keeps its metadata and only has its value replaced, so repeated
                // calls never add a second item with the same name.
                currentSubMco.Value = value;
            }            
        }
    }
}
