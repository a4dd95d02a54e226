/*
 * Adds per-media-size totals to a device response, summing four accent-color impression counts and
 * four full-color impression counts under "McmImpressionsCountsByMediaSize". Process is the entry
 * point: it runs the work and turns any exception into a logged failure. The work collects the
 * response's complex items and merges duplicates. It then walks each media-size row, appending two
 * summed items to that row. Finally it gives every item in the row that lacks metadata a
 * double-typed descriptor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using MelteRo;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.McmCountsByMediaSize
{
    /// <summary>
    /// Class to process mandatory mco objects in response
    /// </summary>
    public class McmCountsByMediaSizeMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="McmCountsByMediaSizeMcoResponseProcessorForDI"/> class.
        /// </summary>
        /// <param name="mcoResponse">response from device</param>
        /// <param name="operationType">Contains the RequestOperationType, eg. GET, SET, etc.</param>
        public McmCountsByMediaSizeMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process override
        /// </summary>
        /// <param name="mcoName">Name of the Mco being processed</param>
        /// <returns>Whether it should continue with other Mcos or stop the process right there</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // The helper's own return value is ignored, so success here depends only on
                // whether an exception escaped.
                ProcessMcmCountsByMediaSize(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // Both device fields use null-conditional access so the log call itself cannot
                // throw when device information is missing.
                EapLog.McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}" +
                            $", serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}" +
                            $", processor={GetType().Name}" +
                            $", item={mcoName}" +
                            $", exception={ex.GetType().Name}" +
                            $", exception message={ex.Message}");
                // Returning false tells the caller to stop processing further items.
                return false;
            }
        }

        /// <summary>
        /// Cleans up the mco and add individual properties for a webService
        /// </summary>
        /// <param name="mcoName">Name of the Mco being processed</param>
        /// <returns>true or false</returns>
        private bool ProcessMcmCountsByMediaSize(string mcoName)
        {
            // Get the mcos that are complex type into a list
            List<Mco> ngmMcos = mcoResponse?.McoResponses
               ?.Select(x => x.Key)
               .Where(mco => mco.Type == McoType.Complex)
               .ToList();

            // This runs before the lookup below, so the named item is found in the response that
            // results from aggregation.
            CustomProcessorHelpers.AggregateDuplicateMcos(ngmMcos);

            Mco mcm = mcoResponse?.McoResponses?.Keys.FirstOrDefault(mco => mco.Name == "McmImpressionsCountsByMediaSize");
            // A missing item, or one whose value is not a List<Mco>, is left untouched and still
            // reported as handled.
            if (!(mcm?.Value is List<Mco> parentList))
            {
                return true;
            }
            foreach (Mco item in parentList)
            {
                // Each item's value must be a collection of rows; if it is not, the 'as' cast
                // yields null, the loop throws, and Process logs the exception and returns false.
                foreach (List<Mco> childList in item.Value as Collection<List<Mco>>)
                {
                    double ac_office = 0, fc_office = 0, ac_pro = 0, fc_pro = 0, ac_pres = 0, fc_pres = 0, ac_max = 0, fc_max = 0;
                    string mediaSize = string.Empty;
                    foreach (Mco mco in childList)
                    {
                        switch (mco.Name)
                        {
                            case "MediaSizeName":
                                mediaSize = mco.Value.ToString();
                                break;
                            case "AccentColorOfficeImpressions":
                                ac_office = Convert.ToDouble(mco.Value);
                                break;
                            case "FullColorOfficeImpressions":
                                fc_office = Convert.ToDouble(mco.Value);
                                break;
                            case "AccentColorProImpressions":
                                ac_pro = Convert.ToDouble(mco.Value);
                                break;
                            case "FullColorProImpressions":
                                fc_pro = Convert.ToDouble(mco.Value);
                                break;
                            case "AccentColorPresImpressions":
                                ac_pres = Convert.ToDouble(mco.Value);
                                break;
                            case "FullColorPresImpressions":
                                fc_pres = Convert.ToDouble(mco.Value);
                                break;
                            case "AccentColorMaxImpressions":
                                ac_max = Convert.ToDouble(mco.Value);
                                break;
                            case "FullColorMaxImpressions":
                                fc_max = Convert.ToDouble(mco.Value);
                                break;
                            default:
                                break;
                        }
                    }
                    // With office 10, pro 5, pres 0 and max 2, AccentColorImpressions is 17. Both
                    // new items are appended to the same row they were computed from.
                    childList.Add(new Mco("AccentColorImpressions", ac_office + ac_pro + ac_pres + ac_max, McoType.Simple));
                    childList.Add(new Mco("FullColorImpressions", fc_office + fc_pro + fc_pres + fc_max, McoType.Simple));

                    // This pass runs after the appends, so the two new totals also receive
                    // metadata. Existing metadata is never overwritten.
                    foreach (Mco mco in childList)
                    {
                        if (mco.Metadata == null)
                        {
                            mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                        }
                    }
                }
            }
            return true;
        }
    }
}
