namespace McoTranslation.CustomProcessors.CountTotals
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts;
    using McoTranslation.CustomProcessors.EngineCycleCounts;
    using McoTranslation.CustomProcessors.TotalImpressionsCounts;
    using McoTranslation.CustomProcessors.TotalLargeImpressionsCounts;
    using McoTranslation.CustomProcessors.TotalPrintModeImpressionsCounts;
    using McoTranslation.CustomProcessors.TotalScannerSubunitCounts;
    using McoTranslation.CustomProcessors.TotalSmallImpressionsCounts;
    using McoTranslation.Message;

    /// <summary>
    ///  Response Processor for UC-1518: Add Custom Logic for CountTotals MCO's for OZ Device
    /// </summary>
    public class CountTotalsMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountTotalsMcoResponseProcessorForOZ"/> class.
        /// </summary>
        /// <param name="mcoResponse">mcoResponse from device</param>
        /// <param name="operationType">originated operation type</param>
        public CountTotalsMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        ///  This method will process the count total response from the device.
        /// </summary>
        /// <param name="mcoName">mco name</param>
        /// <returns>
        ///  This method will return a bool value specifying whether the mco is processed successfully or not.
        /// </returns>
        public override bool Process(string mcoName)
        {
            // Any exception from a counter step is logged with the device model and serial and
            // becomes a false result. Steps finished before the throw stay applied to mcoResponse.
            try
            {
                this.ProcessCountTotals(mcoName);
                return true;
            }
            catch (Exception e)
            {
                EapLog.McoTranslationLog.Error(
                    "model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName +
                    ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber +
                    ", processor=" + this.GetType().Name.ToString() +
                    ", item=" + mcoName +
                    ", exception=" + e.GetType().Name +
                    ", exception message=" + e.Message);
                return false;
            }
        }

        /// <summary>
        ///  This method is used to Process the count totals from the device
        /// </summary>
        /// <param name="mcoName">mco name</param>
        private void ProcessCountTotals(string mcoName)
        {
            // get the response mco with result name
            var result = (mcoResponse.McoResponses.Keys).SingleOrDefault(r => r.Name.Equals(mcoName));

            // If no response item carries mcoName, nothing is converted or removed and Process
            // still returns true.
            if (result != null)
            {
                // get the CountTotals mco (both supported and unsupported mco's)
                var countTotals = result.Value as List<Mco>;

                // One converter instance is reused for every counter. For each counter the
                // string-to-double conversion runs first, ahead of that counter's model-specific
                // processor; keep that order when adding a counter.
                StringToDoubleMcoResponseProcessor stringToDoubleMcoResponseProcessor = new StringToDoubleMcoResponseProcessor(mcoResponse, operationType);
                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalPrintModeImpressionsCounts");
                new TPMicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalPrintModeImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var tpmic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalPrintModeImpressionsCounts");
                // Each counter follows the same pattern: convert, process, look up, copy into
                // CountTotals, then remove it from the response so it no longer stands as a
                // separate item there.
                if (tpmic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalPrintModeImpressionsCounts", ref countTotals, tpmic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tpmic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalAutoSensePrintModeImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var tasic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalAutoSensePrintModeImpressionsCounts");
                // This counter has no model-specific processor; only the string-to-double
                // conversion is applied.
                if (tasic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalAutoSensePrintModeImpressionsCounts", ref countTotals, tasic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tasic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("A4EquivalentImpressionsCounts");
                new A4EquivalentImpressionsMcoResponseProcessor(mcoResponse, operationType).Process("A4EquivalentImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var a4eic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "A4EquivalentImpressionsCounts");
                if (a4eic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("A4EquivalentImpressionsCounts", ref countTotals, a4eic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(a4eic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalImpressionsCounts");
                new TicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var tic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalImpressionsCounts");
                if (tic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalImpressionsCounts", ref countTotals, tic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalLargeImpressionsCounts");
                new TlicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalLargeImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var tlic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalLargeImpressionsCounts");
                if (tlic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalLargeImpressionsCounts", ref countTotals, tlic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tlic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalSmallImpressionsCounts");
                new TsicMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalSmallImpressionsCounts");

                // retrieve the processed response mco's from mcoresponse
                var tsic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalSmallImpressionsCounts");
                if (tsic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalSmallImpressionsCounts", ref countTotals, tsic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tsic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("TotalScannerSubunitCounts");
                new TsscMcoResponseProcessorForOZ(mcoResponse, operationType).Process("TotalScannerSubunitCounts");

                // retrieve the processed response mco's from mcoresponse
                var tssic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "TotalScannerSubunitCounts");
                if (tssic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("TotalScannerSubunitCounts", ref countTotals, tssic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(tssic);

                // convert the string format to double format.
                stringToDoubleMcoResponseProcessor.Process("EngineCycleCounts");
                new ECCMcoResponseProcessorForOZ(mcoResponse, operationType).Process("EngineCycleCounts");

                // retrieve the processed response mco's from mcoresponse
                var ecic = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "EngineCycleCounts");
                if (ecic != null)
                {
                    // validates the Mco value and assigns the value to the appropriate mco
                    this.ValidateMcoAssignValue("EngineCycleCounts", ref countTotals, ecic);
                }

                // remove the processed mco from the mcoresponse
                mcoResponse.RemoveMcoResponse(ecic);
            }
        }

        /// <summary>
        ///  This method will assign the subMcoValue to the submcos
        /// </summary>
        /// <param name="mcoName">mco name</param>
        /// <param name="subMcos">submco</param>
        /// <param name="subMcoValue">submco value</param>
        private void ValidateMcoAssignValue(string mcoName, ref List<Mco> subMcos, Mco subMcoValue)
        {
            // This branch runs when the CountTotals list is null. A null parent value is replaced
            // by a new one-item list for this counter. Otherwise the ref argument is rebound to
            // the parent's existing list. Either way the caller's countTotals then shares the
            // parent's list for later counters.
            if (subMcos == null && subMcoValue != null)
            {
                var mcoValue = new List<Mco>()
                {
                    new Mco(mcoName, subMcoValue.Value, McoType.Simple)
                };

                // The parent is looked up by the fixed name "CountTotals", not by the mcoName
                // passed to Process.
                var parentMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "CountTotals");
                if (parentMco != null && parentMco.Value == null)
                {
                    parentMco.Value = mcoValue;
                    subMcos = mcoValue;
                }
                else if (parentMco != null)
                {
                    subMcos = parentMco.Value as List<Mco>; // retrieving the CountTotals submco's list
                }
                
                // Marks the CountTotals item Success with reason None.
                mcoResponse.UpdateMcoResponse(parentMco, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            }
            else
            {
                // Names match exactly and case-sensitively. SingleOrDefault throws if two submcos
                // share this name, and Process reports that as false.
                var result = subMcos?.SingleOrDefault(r => r.Name.Equals(mcoName));
                if (result != null)
                {
                    // updating the submco with value
                    var response = subMcos.SingleOrDefault(r => r.Name.Equals(mcoName));
                    if (response != null && subMcoValue != null)
                    {
                        // The existing submco is updated in place. A null subMcoValue leaves its
                        // old value untouched.
                        response.Value = subMcoValue.Value;
                    }
                }
                else
                {
                    // submco is not present in the CountTotals list so add this mco to the submco list
                    if (subMcoValue != null)
                    {
                        // A counter missing from the list is appended as a Simple item with the
                        // processed value.
                        subMcos.Add(new Mco(mcoName, subMcoValue.Value, McoType.Simple));
                    }

                    // adding metadata to the submcos which have none
                    if (subMcos != null)
                    {
                        // This covers every submco without metadata, not only the one just added,
                        // and runs only on this add path. Submcos that already have metadata keep
                        // it.
                        foreach (var subMco in subMcos)
                        {
                            if (subMco.Metadata == null)
                            {
                                subMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForMcoSet(subMco);
                            }
                        }
                    }
                }
            }
        }
    }
}
