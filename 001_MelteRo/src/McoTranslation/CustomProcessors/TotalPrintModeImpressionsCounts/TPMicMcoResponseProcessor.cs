/*
 * Sums print-mode impression counters from the ImpressionsCountsByPrintMode response into four
 * Impressions sub-items of the requested item. Process runs the work and returns false when
 * anything throws, after logging device model, serial, processor, item and exception.
 * ProcessImpressionsCountsByPrintMode first writes zeros and runs
 * FixedPointToDoubleMcoResponseProcessor on the top-level item. It then sums that item's rows and
 * copies the totals through ValidateMCOAssignValue, which updates an existing sub-item or appends
 * one with metadata.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static EapNetworkLib.EapLog;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using MelteRo;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts
{
    public class TPMicMcoResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcoResponse"> result of mco operation(s) </param>
        /// <param name="operationType"> The operation type to request to the device. </param>
        public TPMicMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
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
                ProcessImpressionsCountsByPrintMode(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, " +
                                         $"processor={GetType().Name}, item={mcoName}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Method that process the list of impression counts by print mode.
        /// </summary>
        private void ProcessImpressionsCountsByPrintMode(string mcoName)
        {
            double impressionsBlankSides = 0;
            double impressionsColorImpressions = 0;
            double impressionsMonochromeImpressions = 0;
            double impressionsTotalImpressions = 0;

            FixedPointToDoubleMcoResponseProcessor fixedPointToDoubleMcoResponseProcessor = new FixedPointToDoubleMcoResponseProcessor(McoResponse, operationType);

            // With no key named mcoName, the .Value access throws and Process returns false;
            // SingleOrDefault also throws on duplicate names. A value that is not a List<Mco>
            // leaves mcos null, and every later write is skipped.
            List<Mco> mcos = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName)).Value as List<Mco>;

            Mco topLevelMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByPrintMode");

            // Zeros are written first, so the four sub-items exist with value 0 even when the call
            // below returns false or no entry is named Impressions.
            ValidateMCOAssignValue("ImpressionsBlankSides", ref mcos, impressionsBlankSides);
            ValidateMCOAssignValue("ImpressionsColorImpressions", ref mcos, impressionsColorImpressions);
            ValidateMCOAssignValue("ImpressionsMonochromeImpressions", ref mcos, impressionsMonochromeImpressions);
            ValidateMCOAssignValue("ImpressionsTotalImpressions", ref mcos, impressionsTotalImpressions);

            // A missing ImpressionsCountsByPrintMode key throws here on .Name. The rows are summed
            // only when this call returns true.
            if (fixedPointToDoubleMcoResponseProcessor.Process(topLevelMco.Name))
            {
                if (topLevelMco.Value is List<Mco> printModeCollection)
                {
                    foreach (Mco mco in printModeCollection)
                    {
                        foreach (List<Mco> subMco in mco.Value as Collection<List<Mco>>)
                        {
                            foreach (Mco Impressions in subMco)
                            {
                                switch (Impressions.Name)
                                {
                                    case "BlankSides":
                                        // The direct cast needs a boxed double. Any other value
                                        // type throws InvalidCastException, which ends the pass
                                        // with false from Process.
                                        impressionsBlankSides += (double)Impressions.Value;
                                        break;
                                    case "ColorImpressions":
                                        impressionsColorImpressions += (double)Impressions.Value;
                                        break;
                                    case "MonochromeImpressions":
                                        impressionsMonochromeImpressions += (double)Impressions.Value;
                                        break;
                                    case "TotalImpressions":
                                        impressionsTotalImpressions += (double)Impressions.Value;
                                        break;
                                }
                            }
                        }

                        // Totals are not reset between entries, so the written values include
                        // every entry up to and including Impressions. A preceding entry with
                        // TotalImpressions 5 and an Impressions entry with 20 give
                        // ImpressionsTotalImpressions 25. Entries after it change no written
                        // value.
                        if (mco.Name.Equals("Impressions"))
                        {
                            ValidateMCOAssignValue("ImpressionsBlankSides", ref mcos, impressionsBlankSides);
                            ValidateMCOAssignValue("ImpressionsColorImpressions", ref mcos, impressionsColorImpressions);
                            ValidateMCOAssignValue("ImpressionsMonochromeImpressions", ref mcos, impressionsMonochromeImpressions);
                            ValidateMCOAssignValue("ImpressionsTotalImpressions", ref mcos, impressionsTotalImpressions);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Method that validates if a subMCO exists or not. If not, then the MCO will be created.
        /// </summary>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, double counterValue)
        {
            // A null list is left alone and nothing is written. SingleOrDefault throws if two
            // sub-items share McoName.
            if (subMcos != null)
            {
                Mco subMco = subMcos.SingleOrDefault(r => r.Name.Equals(McoName));

                if (subMco != null)
                {
                    subMco.Value = counterValue;
                }
                else
                {
                    // After appending, metadata is filled in for every list entry that lacks it,
                    // not just for the new one.
                    subMcos.Add(new Mco(McoName, counterValue, McoType.Simple));

                    foreach (var mco in subMcos)
                    {
                        if (mco.Metadata == null)
                        {
                            mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                        }
                    }
                }
            }

            return subMcos;
        }
    }
}
