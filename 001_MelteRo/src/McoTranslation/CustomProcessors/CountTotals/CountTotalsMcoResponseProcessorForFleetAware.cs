/*
 * Builds the CountTotals list for a fleet-aware device response. For each counter, one shared
 * StringToDoubleMcoResponseProcessor converts its value and a counter-specific processor runs
 * where one exists. ValidateMCOAssignValue then copies the counter into CountTotals, and the
 * standalone counter is removed from the response. Process wraps this, logging failures and
 * returning false. ValidateMCOAssignValue can create the CountTotals list on first use and marks
 * CountTotals as a successful result. Later counters join that same list once it is handed back
 * through the ref parameter.
 */
namespace McoTranslation.CustomProcessors.CountTotals
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MelteRo;
    using static EapNetworkLib.EapLog;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;

    /// <summary>
    /// The Count Total for Fleet-aware device response processor
    /// </summary>
    public class CountTotalsMcoResponseProcessorForFleetAware : McoResponseProcessor
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CountTotalsMcoResponseProcessorForFleetAware"/> class.
        /// </summary>
        /// <param name="mcoResponse">Thr device response.</param>
        /// <param name="operationType">The operation type.</param>
        public CountTotalsMcoResponseProcessorForFleetAware(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        #endregion

        /// <summary>
        /// Processor its main entry.
        /// </summary>
        /// <param name="mcoName">The mco name.</param>
        /// <returns>Process result.</returns>
        public override bool Process(string mcoName)
        {
            // An exception at any step stops the remaining steps. Counters already copied into
            // CountTotals and removals already made stay as they are.
            try
            {
                this.ProcessCountTotals(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                McoTranslationLog.Error($"model={this.mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={this.mcoResponse.ResolvedDeviceInformation?.SerialNumber}, processor={this.GetType().Name}, item={mcoName}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Processes the count totals.
        /// </summary>
        private void ProcessCountTotals(string mcoName)
        {
            // The ?. makes a missing item give a null list, which sends the first present counter
            // down the list-creation path in ValidateMCOAssignValue.
            List<Mco> subCounts = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName))?.Value as List<Mco>;
            
            // One converter instance is reused for every counter in this method. Each Process call
            // names the item to convert, so the instance only needs mcoResponse and the operation
            // type.
            StringToDoubleMcoResponseProcessor sdprocessor = new StringToDoubleMcoResponseProcessor(mcoResponse,this.operationType);
            sdprocessor.Process("TotalPrintModeImpressionsCounts");
            // The string-to-double conversion runs before the device-specific processor, so that
            // processor works on the converted value.
            new TotalPrintModeImpressionsCounts.TPMicMcoResponseProcessorForOZ(mcoResponse, this.operationType).Process("TotalPrintModeImpressionsCounts");
            Mco tPrintMode = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalPrintModeImpressionsCounts");
            // A counter the device did not report is skipped rather than added to CountTotals.
            if (tPrintMode != null)
            {
                ValidateMCOAssignValue("TotalPrintModeImpressionsCounts", ref subCounts, tPrintMode);
            }

            // Removing the top-level entry after copying it leaves the counter only inside the
            // CountTotals list in the response.
            mcoResponse.RemoveMcoResponse(tPrintMode);

            // Auto-sense print-mode counts get only the string conversion and have no
            // counter-specific processor.
            sdprocessor.Process("TotalAutoSensePrintModeImpressionsCounts");
            Mco tAutoSensePrintMode = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalAutoSensePrintModeImpressionsCounts");
            if (tAutoSensePrintMode != null)
            {
                ValidateMCOAssignValue("TotalAutoSensePrintModeImpressionsCounts", ref subCounts, tAutoSensePrintMode);
            }

            mcoResponse.RemoveMcoResponse(tAutoSensePrintMode);

            sdprocessor.Process("A4EquivalentImpressionsCounts");
            new A4EquivalentImpressionsCounts.A4EquivalentImpressionsMcoResponseProcessorForFleetAware(mcoResponse, operationType).Process("A4EquivalentImpressionsCounts");
            Mco mtsec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "A4EquivalentImpressionsCounts");
            if (mtsec != null)
            {
                ValidateMCOAssignValue("A4EquivalentImpressionsCounts", ref subCounts, mtsec);
            }

            mcoResponse.RemoveMcoResponse(mtsec);

            // Process TotalImpressionsCounts
            sdprocessor.Process("TotalImpressionsCounts");
            new TotalImpressionsCounts.TicMcoResponseProcessorForFleetAware(mcoResponse, this.operationType).Process("TotalImpressionsCounts");
            Mco tic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalImpressionsCounts");
            if (tic != null)
            {
                ValidateMCOAssignValue("TotalImpressionsCounts", ref subCounts, tic);
            }

            mcoResponse.RemoveMcoResponse(tic);

            
            // Process TotalLargeImpressionsCounts
            sdprocessor.Process("TotalLargeImpressionsCounts");
            new TotalLargeImpressionsCounts.TlicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalLargeImpressionsCounts");
            Mco tlic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalLargeImpressionsCounts");
            if (tlic != null)
            {              
                ValidateMCOAssignValue("TotalLargeImpressionsCounts", ref subCounts, tlic);
            }

            mcoResponse.RemoveMcoResponse(tlic);
            

            // Process TotalSmallImpressionsCounts
            sdprocessor.Process("TotalSmallImpressionsCounts");
            new TotalSmallImpressionsCounts.TsicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalSmallImpressionsCounts");
            Mco tsic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSmallImpressionsCounts");
            if (tsic != null)
            {               
                ValidateMCOAssignValue("TotalSmallImpressionsCounts", ref subCounts, tsic);
            }

            mcoResponse.RemoveMcoResponse(tsic);
            
            // Process TotalScannerSubunitCounts
            sdprocessor.Process("TotalScannerSubunitCounts");
            new TotalScannerSubunitCounts.TsscMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalScannerSubunitCounts");
            Mco ttssc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalScannerSubunitCounts");
            if (ttssc != null)
            {
                ValidateMCOAssignValue("TotalScannerSubunitCounts", ref subCounts, ttssc);
            }

            mcoResponse.RemoveMcoResponse(ttssc);


            // Process EngineCycleCounts
            sdprocessor.Process("EngineCycleCounts");
            new EngineCycleCounts.ECCMcoResponseProcessorForOZ(mcoResponse, operationType).Process("EngineCycleCounts");
            Mco engineCycleCounts = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "EngineCycleCounts");
            if (engineCycleCounts != null)
            {
                ValidateMCOAssignValue("EngineCycleCounts", ref subCounts, engineCycleCounts);
            }

            mcoResponse.RemoveMcoResponse(engineCycleCounts);


            // Process TotalLinearAndSquareFeetCount
            sdprocessor.Process("TotalLinearAndSquareFeetCount");
            TLSFeetAndMeterCount.TLSFeetCountsResponseProcessor tLSFeetCountsResponseProcessor = new TLSFeetAndMeterCount.TLSFeetCountsResponseProcessor(mcoResponse, operationType);
            // The linear and square feet total is built only when the response holds
            // LinearProductCount or LinearPrinterCounts. The first key found by either name is the
            // one passed to the feet processor.
            Mco midDefinitionToKeep = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "LinearProductCount" || r.Name == "LinearPrinterCounts");
            if (midDefinitionToKeep != null)
            {
                string mid = midDefinitionToKeep.Name;
                tLSFeetCountsResponseProcessor.Process(mid);
                Mco t = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalLinearAndSquareFeetCount");
                // The total is read back by its own name after the feet processor has run on the
                // linear item.
                ValidateMCOAssignValue("TotalLinearAndSquareFeetCount", ref subCounts, t);
                mcoResponse.RemoveMcoResponse(t);
            }
        }

        /// <summary>
        /// Validates the MCO projectile.
        /// </summary>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // This branch runs while callers still hold no list. Example: the first counter, with
            // CountTotals.Value null, becomes CountTotals.Value = [that counter] while subCounts
            // stays null. The second counter then finds that list and takes it through the ref.
            if (subMcos == null && subMcoValue != null)
            {
                // A new single-entry list is built here but is used only when CountTotals has no
                // value yet. Otherwise it is discarded.
                List<Mco> costTotalsValues = new List<Mco>();

                costTotalsValues.Add(new Mco(McoName, subMcoValue.Value, McoType.Simple));

                // The target is always the item named CountTotals, whatever mcoName was passed to
                // ProcessCountTotals.
                Mco countTotals = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "CountTotals");

                if (countTotals.Value == null)
                {
                    // Entries in a newly created list get no Metadata here. They receive it when a
                    // later append in the else branch fills every entry still missing it.
                    countTotals.Value = costTotalsValues;
                }
                else
                {
                    // An existing list takes this counter and is handed back through ref, so
                    // later calls take the else branch and update that list in place.
                    subMcos = countTotals.Value as List<Mco>;
                    // If CountTotals holds a value that is not a List<Mco>, the counter is not
                    // added but CountTotals is still marked successful below.
                    if (subMcos != null)
                    {
                        // The recursive call sees a non-null list, so it goes straight to the
                        // update-or-append branch.
                        ValidateMCOAssignValue(McoName, ref subMcos, subMcoValue);
                    }
                }

                // CountTotals is marked Success with reason None on every pass through this
                // branch, whether the list was newly created or found.
                mcoResponse.UpdateMcoResponse(
                    countTotals,
                    new McoResponseResult()
                    {
                        ResultCode = McoResultCode.Success,
                        ResultReason = McoResultReason.None
                    });
            }
            else
            {
                // Names must be unique in the list: SingleOrDefault throws if two entries match,
                // and Process catches the throw.
                if (subMcos.SingleOrDefault(r => r.Name.Equals(McoName)) != null)
                {
                    // An existing entry keeps its object and Metadata, and only its Value is
                    // replaced.
                    subMcos.SingleOrDefault(r => r.Name.Equals(McoName)).Value = subMcoValue.Value;
                }
                else
                {
                    subMcos.Add(new Mco(McoName, subMcoValue.Value, McoType.Simple));
                    // After an append, Metadata is filled for every entry that lacks it. This also
                    // covers the entry set when the list was first created.
                    foreach (var m in subMcos)
                    {
                        if (m.Metadata == null)
                        {
                            m.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(m);
                        }
                    }
                }
            }

            // The same list is also handed back through the ref parameter. Callers rely on the
            // ref, and the returned value is ignored.
            return subMcos;
        }

    }
}
