/*
 * Builds the CountTotals list for an enterprise device response by running a chain of counter
 * processors over the shared McoDeviceResponse and copying each resulting counter into the list
 * held by the requested item. Process wraps the work and logs any exception with model, serial and
 * item, reporting false instead of throwing. ProcessCountTotals takes the item's value as the
 * target list. For each counter it runs that counter's processor, reads the counter back from
 * McoResponses by name and passes it to ValidateMCOAssignValue, which updates a same-named entry
 * or appends a new one. Each step reads the response after the previous processors have run on it,
 * so the order of steps is part of the result.
 */
namespace McoTranslation.CustomProcessors.CountTotals
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MelteRo;
    using static EapNetworkLib.EapLog;
    using McoCommonLib.MCObjectModel;
    using Message;

    /// <summary>
    /// The Count Total for Enterprise device response processor
    /// </summary>
    public class CountTotalsMcoResponseProcessorForEN : McoResponseProcessor
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CountTotalsMcoResponseProcessorForEN"/> class.
        /// </summary>
        /// <param name="mcoResponse">Thr device response.</param>
        /// <param name="operationType">The operation type.</param>
        public CountTotalsMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Processor its main entry.
        /// </summary>
        /// <param name="mcoName">The mco name.</param>
        /// <returns>Process result.</returns>
        public override bool Process(string mcoName)
        {
            // Any exception from the processor chain, including a duplicate-name
            // InvalidOperationException from SingleOrDefault, ends the whole run here, so counters
            // after the failing step are not copied.
            try
            {
                // The list in mcoResponse is changed in place, so true only signals that no step
                // threw.
                this.ProcessCountTotals(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // ResolvedDeviceInformation is read with ?. so the log line is still written when
                // device details were not resolved.
                McoTranslationLog.Error($"model={this.mcoResponse.ResolvedDeviceInformation?.ModelName}, serial={this.mcoResponse.ResolvedDeviceInformation?.SerialNumber}, processor={this.GetType().Name}, item={mcoName}, exception={ex.GetType().Name}, exception message={ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Processes the count totals.
        /// </summary>
        private void ProcessCountTotals(string mcoName)
        {
            //store the subCounts value
            List<Mco> subCounts = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName)).Value as List<Mco>;

            // Store ImpressionsCountsByMediaSize
            
            Mco impressionsCountMcoKey = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByMediaSize");
            // Both media-size results are captured before any counter processor runs, so the saved
            // key and result can be written back with AddMcoResponse after the impression steps
            // below.
            McoResponseResult impressionsCountMcoValue = impressionsCountMcoKey == null ? null : mcoResponse.McoResponses[impressionsCountMcoKey];

            // The MCM variant is captured the same way and written back only when both its key and
            // its result were found.
            Mco mcmImpressionsCountMcoKey = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "McmImpressionsCountsByMediaSize");
            McoResponseResult mcmImpressionsCountMcoValue = mcmImpressionsCountMcoKey == null ? null : mcoResponse.McoResponses[mcmImpressionsCountMcoKey];

            // Each step follows the same pattern: run the counter's processor against the shared
            // response, find the counter's key by name, then copy its Value into subCounts by
            // name.
            new TotalImpressionsCounts.TicMcoResponseProcessor(mcoResponse, this.operationType).Process("TotalImpressionsCounts");
            Mco tic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalImpressionsCounts");
            ValidateMCOAssignValue("TotalImpressionsCounts", ref subCounts, tic);
            // The saved ImpressionsCountsByMediaSize result is written back only when a target
            // list exists, both after the total and after the small-impressions step.
            if (subCounts != null)
            {
                mcoResponse.AddMcoResponse(impressionsCountMcoKey, impressionsCountMcoValue);
            }

            new TotalSmallImpressionsCounts.TsicMcoResponseProcessorForEN(mcoResponse, this.operationType).Process("TotalSmallImpressionsCounts");
            Mco tsic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSmallImpressionsCounts");
            ValidateMCOAssignValue("TotalSmallImpressionsCounts", ref subCounts, tsic);
            if (subCounts != null)
            {
                mcoResponse.AddMcoResponse(impressionsCountMcoKey, impressionsCountMcoValue);
            }

            new TotalLargeImpressionsCounts.TlicMcoResponseProcessorForEN(mcoResponse, this.operationType).Process("TotalLargeImpressionsCounts");
            Mco tlic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalLargeImpressionsCounts");
            ValidateMCOAssignValue("TotalLargeImpressionsCounts", ref subCounts, tlic);

            new TotalMCMImpressionsCounts.TmcmicResponseProcessorForEN(mcoResponse, this.operationType).Process("TotalMCMImpressionsCounts");
            Mco tmcm = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalMCMImpressionsCounts");
            ValidateMCOAssignValue("TotalMCMImpressionsCounts", ref subCounts, tmcm);
            // Unlike the plain media-size write-back, this one checks both the key and its value,
            // because either can be null when the device did not report the item.
            if ((mcmImpressionsCountMcoKey != null) && (mcmImpressionsCountMcoValue != null))
            {
                mcoResponse.AddMcoResponse(mcmImpressionsCountMcoKey, mcmImpressionsCountMcoValue);
            }

            new TotalSmallMcmImpressionsCounts.TotalSmallMcmCountsMcoResponseProcessorForEN(mcoResponse, this.operationType).Process("TotalSmallMcmImpressionsCounts");
            Mco trmsm = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSmallMcmImpressionsCounts");
            ValidateMCOAssignValue("TotalSmallMcmImpressionsCounts", ref subCounts, trmsm);
            if ((mcmImpressionsCountMcoKey != null) && (mcmImpressionsCountMcoValue != null))
            {
                mcoResponse.AddMcoResponse(mcmImpressionsCountMcoKey, mcmImpressionsCountMcoValue);
            }

            new TotalLargeMcmImpressionsCounts.TotalLargeMcmCountsMcoResponseProcessorForEN(mcoResponse, this.operationType).Process("TotalLargeMcmImpressionsCounts");
            Mco trmlg = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalLargeMcmImpressionsCounts");
            ValidateMCOAssignValue("TotalLargeMcmImpressionsCounts", ref subCounts, trmlg);

            // TotalSheetCounts is the last step that uses its own processor before the shared
            // fixed-point conversions.
            new TotalSheetCounts.TscMcoResponseProcessor(mcoResponse, this.operationType).Process("TotalSheetCounts");
            Mco tstc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSheetCounts");
            ValidateMCOAssignValue("TotalSheetCounts", ref subCounts, tstc);

            // A single FixedPointToDoubleMcoResponseProcessor is reused for each fixed-point
            // counter. Each Process call names the item to convert, and the converted counter is
            // then read back by that name.
            FixedPointToDoubleMcoResponseProcessor processor = new FixedPointToDoubleMcoResponseProcessor(mcoResponse, this.operationType);

            // only for MFP devices
            if (mcoResponse.MCInfo == null || mcoResponse.MCInfo.Type != MCType.Printer)
            {
                // The branch also runs when MCInfo is null, so a device whose type is unknown is
                // handled like a non-printer and gets the four subunit counters.
                processor.Process("TotalScannerSubunitCounts");
                Mco ttssc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalScannerSubunitCounts");
                ValidateMCOAssignValue("TotalScannerSubunitCounts", ref subCounts, ttssc);

                processor.Process("TotalAnalogFaxSubunitCounts");
                Mco ttafsc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalAnalogFaxSubunitCounts");
                ValidateMCOAssignValue("TotalAnalogFaxSubunitCounts", ref subCounts, ttafsc);

                processor.Process("TotalEmailSubunitCounts");
                Mco ttesc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalEmailSubunitCounts");
                ValidateMCOAssignValue("TotalEmailSubunitCounts", ref subCounts, ttesc);

                processor.Process("TotalExternalFolderSubunitCounts");
                Mco ttefsc = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalExternalFolderSubunitCounts");
                ValidateMCOAssignValue("TotalExternalFolderSubunitCounts", ref subCounts, ttefsc);
            }

            // A4EquivalentImpressionsCounts is converted for every device type, outside the
            // printer check.
            processor.Process("A4EquivalentImpressionsCounts");
            Mco mtsec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "A4EquivalentImpressionsCounts");
            ValidateMCOAssignValue("A4EquivalentImpressionsCounts", ref subCounts, mtsec);

            new MCMA4EquivalentImpressionsCounts.McmA4EICMcoResponseProcessorForEN(mcoResponse, this.operationType).Process("MCMA4EquivalentImpressionsCounts");
            Mco mrmtsec = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "MCMA4EquivalentImpressionsCounts");
            ValidateMCOAssignValue("MCMA4EquivalentImpressionsCounts", ref subCounts, mrmtsec);

            new TotalPrintModeImpressionsCounts.TPMicMcoResponseProcessor(mcoResponse, this.operationType).Process("TotalPrintModeImpressionsCounts");
            Mco tPrintMode = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalPrintModeImpressionsCounts");
            ValidateMCOAssignValue("TotalPrintModeImpressionsCounts", ref subCounts, tPrintMode);

            new TotalAutoSensePrintModeImpressionsCounts.TaspmicMcoResponseProcessor(mcoResponse, this.operationType).Process("TotalAutoSensePrintModeImpressionsCounts");
            Mco tAutoSensePrintMode = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalAutoSensePrintModeImpressionsCounts");
            ValidateMCOAssignValue("TotalAutoSensePrintModeImpressionsCounts", ref subCounts, tAutoSensePrintMode);

            // ServiceCounts and EngineCycleCounts go through string-to-double conversion, each
            // with its own new processor instance.
            new StringToDoubleMcoResponseProcessor(mcoResponse, this.operationType).Process("ServiceCounts");
            Mco serviceCounts = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ServiceCounts");
            ValidateMCOAssignValue("ServiceCounts", ref subCounts, serviceCounts);

            new StringToDoubleMcoResponseProcessor(mcoResponse, this.operationType).Process("EngineCycleCounts");
            Mco engineCycleCounts = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "EngineCycleCounts");
            ValidateMCOAssignValue("EngineCycleCounts", ref subCounts, engineCycleCounts);

            if (subCounts == null)
            {
                List<string> mcoArray = mcoResponse.McoResponses.Select(x => x.Key.Name).ToList().ToList();
                foreach (var item in mcoArray)
                {
                    if (item.Contains("ImpressionsCountsByMediaSize"))
                    {
                        var c = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByMediaSize");
                    }
                }
            }
        }

        /// <summary>
        /// Validates the MCO projectile.
        /// </summary>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // A null list makes this a no-op that returns null. The list is only changed in place
            // here and the ref is never reassigned, so callers see changes through the shared list
            // object.
            if (subMcos != null)
            {
                // Names must be unique in the list: SingleOrDefault throws if two entries match,
                // and that throw is caught in Process.
                if (subMcos.SingleOrDefault(r => r.Name.Equals(McoName)) != null)
                {
                    // Example: with [TotalImpressionsCounts=10] and a new value 12, the existing
                    // entry becomes 12 and the list length stays 1.
                    subMcos.SingleOrDefault(r => r.Name.Equals(McoName)).Value = subMcoValue.Value;
                }
                else
                {
                    // A missing name is appended as a Simple Mco carrying the counter's Value.
                    subMcos.Add(new Mco(McoName, subMcoValue.Value, McoType.Simple));
                    // After an append, every entry still lacking Metadata gets it from
                    // GetMetaDataForMcoSet, including entries added earlier without it.
                    foreach (Mco m in subMcos)
                    {
                        if (m.Metadata == null)
                        {
                            m.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(m);
                        }
                    }
                }
            }

            return subMcos;
        }

        #endregion
    }
}
