using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts
{
    /// <summary>
    /// Fills the impressions item either from the A4EquivalentTotalImpressionsCountsHelper list,
    /// when present, or from its own sub-MCOs. The totals live on the instance and are not reset
    /// between calls.
    /// </summary>
    public class A4EquivalentImpressionsMcoResponseProcessorForFleetAware : McoResponseProcessor
    {
        private double totalMonoPage = 0;
        private double totalEnginePage = 0;
        private double totalColorPage = 0;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="A4EquivalentImpressionsMcoResponseProcessorForFleetAware"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public A4EquivalentImpressionsMcoResponseProcessorForFleetAware(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        #region McoResponseProcessor overrides.
        /// <summary>
        /// Performs response translation for A4 Equivalent Impressions Counts.
        /// </summary>
        /// <param name="mcoName">The name of the MCO</param>
        /// <returns>true or false indicating success or failure</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                ProcessA4EquivalentImpressions(mcoName);

                return true;
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + GetType().Name + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Process A4 Equivalent Impressions Counts.
        /// </summary>
        /// <param name="mcoName">The MCO name.</param>
        private void ProcessA4EquivalentImpressions(string mcoName)
        {
            string isColor = string.Empty;
            // SingleOrDefault throws when two items share the name. Process then logs and returns
            // false.
            Mco Impressionrequest = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == mcoName);
            Mco findingCFMRelatedCountersRequest = mcoResponse.McoResponses.Keys.SingleOrDefault(mco => mco.Name == "A4EquivalentTotalImpressionsCountsHelper");
            Mco findingSupportedColor = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ColourSupport");
            // A missing ColourSupport item, or one with no value, is treated as a mono device.
            if (findingSupportedColor != null && findingSupportedColor.Value != null)
            {
                isColor = findingSupportedColor.Value.ToString();
            }
            else
            {
                isColor = "False";
            }
            if (findingCFMRelatedCountersRequest == null)
            {
                // The colour item is removed for mono devices. Iterating a ToList copy lets the
                // original list be changed inside the loop.
                if (Impressionrequest?.Value is List<Mco> submcos)
                {
                    // CFM counter is not found in the response then use BERT FM and calculate Total impressions
                    foreach (var submco in submcos.ToList())
                    {
                        if(submco.Name == "ImpressionsColorImpressions" && isColor == "False")
                        {
                            submcos.Remove(submco);
                        }
                    }

                    // Finding Total Impressions Count
                    var isTotalImpressionSupported = false;
                    // Mono is taken as reported when it parses as a number under the current
                    // culture. Otherwise the flag stays false and mono is derived below.
                    foreach (var submco in submcos)
                    {
                        switch (submco.Name)
                        {
                            case "ImpressionsTotalImpressions":
                                totalEnginePage = Convert.ToDouble(submco.Value);
                                break;
                            case "ImpressionsColorImpressions":
                                totalColorPage = ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(submco);
                                break;
                            case "ImpressionsMonochromeImpressions":
                                isTotalImpressionSupported = double.TryParse(submco.Value?.ToString(), out totalMonoPage);
                                break;
                        }
                    }
                    // Update response if item not supported
                    if (!isTotalImpressionSupported)
                        UpdateImpressionsCounter(submcos, "ImpressionsMonochromeImpressions", (totalEnginePage - totalColorPage));
                }
            }
            else
            {
                // Each helper sub-MCO value is read with invariant culture. totalEnginePage ends
                // holding the last one.
                var submcos = findingCFMRelatedCountersRequest.Value as List<Mco>;
                if (submcos != null)
                {
                    // CFM counter is found in the response then use CFM FM and calculate Total impressions.
                    foreach (var foundRecord in submcos)
                    {
                        totalEnginePage = Convert.ToDouble(foundRecord.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                // Replaces the requested item's sub-MCOs with the helper's list. A missing
                // requested item throws here and Process returns false.
                Impressionrequest.Value = submcos;
                mcoResponse.RemoveMcoResponse(findingCFMRelatedCountersRequest);
            }
            mcoResponse.RemoveMcoResponse(findingSupportedColor);
        }

        /// <summary>
        /// Update Impressions counter if incoming subMcolist does not contains particular item.
        /// </summary>
        /// <param name="subMcoList">Incoming submco list</param>
        /// <param name="mcoName">Name of MCO</param>
        /// <param name="value">Value to update</param>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, double value)
        {
            // SingleOrDefault throws when the name appears twice.
            var mco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (mco == null)
            {
                // if mco name not found in the submco list then add item
                subMcoList.Add(new Mco(mcoName, Convert.ToInt32(value), McoType.Simple));
                foreach (var submco in subMcoList)
                {
                    if (submco.Metadata == null)
                    {
                        submco.Metadata = ReturnMetadata.GetMetaDataForInteger(submco);
                    }
                }
            }
            else
            {
                // Other wise update the value of particular submco
                mco.Value = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        #endregion
    }
}
