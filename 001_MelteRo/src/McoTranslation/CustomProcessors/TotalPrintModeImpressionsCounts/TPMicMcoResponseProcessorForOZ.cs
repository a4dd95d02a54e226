/*
 * Sums color, monochrome and total impression counters from the ImpressionsCountsByPrintMode
 * response into three Impressions sub-items of the requested item, counting each print mode name
 * in at most one row. Process returns false when the work throws, after logging device model,
 * serial, processor, item and exception. ProcessImpressionsCountsByPrintMode tracks seen print
 * mode names in lstPrintMode and writes totals through ValidateMcoAssignValue when it reaches the
 * entry named Impressions. It also marks the requested item successful and finally removes the
 * top-level item from the response.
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
    public class TPMicMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mcoResponse"> result of mco operation(s) </param>
        /// <param name="operationType"> The operation type to request to the device. </param>
        public TPMicMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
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
            double impressionsColorImpressions = 0;
            double impressionsMonochromeImpressions = 0;
            double impressionsTotalImpressions = 0;
            string printMode = string.Empty;
            List<string> lstPrintMode = new List<string>();
            // A missing item is logged at debug level and skipped, and Process still returns true.
            Mco printModeMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            if (printModeMco == null)
            {
                McoTranslationLog.Debug($"model={mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={mcoResponse.ResolvedDeviceInformation?.SerialNumber}, " +
                                  $"processor={GetType().Name}, item={mcoName}, message=Item not present in the item responses.");
                return;
            }
            // Only a null value is replaced; a value of another type is left as it is.
            if (printModeMco.Value == null)
            {
                // Create impressions counts by print mode
                printModeMco.Value = new List<Mco>();
            }
            // A value of another type leaves mcos null, and ValidateMcoAssignValue then builds a
            // new list in this local variable only.
            List<Mco> mcos = printModeMco.Value as List<Mco>;

            //TopLevel Count By PrintMode
            Mco topLevelMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByPrintMode");
            // Zeros are written first, so the three sub-items exist with value 0 even when no
            // entry named Impressions is found.
            ValidateMcoAssignValue("ImpressionsColorImpressions", ref mcos, impressionsColorImpressions);
            ValidateMcoAssignValue("ImpressionsMonochromeImpressions", ref mcos, impressionsMonochromeImpressions);
            ValidateMcoAssignValue("ImpressionsTotalImpressions", ref mcos, impressionsTotalImpressions);

            if (topLevelMco?.Value is List<Mco> printModeCollection)
            {
                foreach (Mco mco in printModeCollection)
                {
                    // Entries whose value is not a Collection<List<Mco>> are skipped, and they get
                    // no success update below.
                    if (mco.Value is Collection<List<Mco>> impressionList)
                    {
                        foreach (List<Mco> subMco in impressionList)
                        {
                            // The mode from the previous row is marked as seen before this row is
                            // scanned, so counters count only after this row's PrintModeName item
                            // names an unseen mode. Trace: row one adds "" and names A, so its
                            // later counters count. Row two adds A, so if it also names A, or
                            // names nothing, its counters are skipped. lstPrintMode is never
                            // cleared, so this holds across entries too.
                            lstPrintMode.Add(printMode);
                            foreach (Mco impressions in subMco)
                            {
                                if (impressions.Name == "PrintModeName")
                                {
                                    // A PrintModeName item with a null value throws here, and
                                    // Process returns false.
                                    printMode = impressions.Value.ToString();
                                }
                                if (!lstPrintMode.Contains(printMode))
                                {
                                    switch (impressions.Name)
                                    {
                                        case "ColorImpressions":
                                            // Each counter passes through
                                            // CheckedItemSupportedValue before it is added, and
                                            // the totals keep growing across all entries.
                                            impressionsColorImpressions += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(impressions);
                                            break;
                                        case "MonochromeImpressions":
                                            impressionsMonochromeImpressions += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(impressions);
                                            break;
                                        case "TotalImpressions":
                                            impressionsTotalImpressions += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(impressions);
                                            break;
                                    }
                                }
                            }
                        }

                        // Totals are written only at the entry named Impressions and also include
                        // every counted row from earlier entries.
                        if (mco.Name.Equals("Impressions"))
                        {
                            ValidateMcoAssignValue("ImpressionsColorImpressions", ref mcos, impressionsColorImpressions);
                            ValidateMcoAssignValue("ImpressionsMonochromeImpressions", ref mcos, impressionsMonochromeImpressions);
                            ValidateMcoAssignValue("ImpressionsTotalImpressions", ref mcos, impressionsTotalImpressions);
                        }
                        // Runs once for each entry that has a row collection, setting the
                        // requested item's result to success with no reason.
                        mcoResponse.UpdateMcoResponse(printModeMco, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                    }
                }
            }
            // The top-level item is removed whether or not any of its entries were processed.
            mcoResponse.RemoveMcoResponse(topLevelMco);
        }

        /// <summary>
        /// Method that validates if a subMCO exists or not. If not, then the MCO will be created.
        /// </summary>
        private static void ValidateMcoAssignValue(string subMcoName, ref List<Mco> subMcos, double counterValue)
        {
            // SingleOrDefault throws if two sub-items share subMcoName. An existing sub-item gets
            // the new value, plus metadata when it has none.
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) != null)
            {
                Mco subMco = subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) ?? new Mco(subMcoName, null, McoType.Simple);
                subMco.Value = counterValue;
                //Assign name space for new created subMco
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                }
            }
            else
            {
                // A null list is replaced through the ref parameter, which changes only the
                // caller's variable.
                if (subMcos == null)
                {
                    subMcos = new List<Mco>();
                }
                subMcos.Add(new Mco(subMcoName, counterValue, McoType.Simple));

                // Assign namespace for new created subMco
                foreach (Mco mco in subMcos)
                {
                    // Every list entry lacking metadata gets it, not only the one just appended.
                    if (mco.Metadata == null)
                    {
                        mco.Metadata = ReturnMetadata.GetMetaDataForDouble(mco);
                    }
                }
            }
        }
    }
}
