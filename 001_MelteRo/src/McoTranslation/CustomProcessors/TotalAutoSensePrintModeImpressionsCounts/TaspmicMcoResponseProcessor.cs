/*
 * Turns the device's ImpressionsCountsByAutoSensePrintMode table into four flat totals on the
 * requested MCO: blank sides, colour, monochrome and total impressions. Process wraps the work, so
 * any exception is logged with device details and reported as false. The requested MCO first
 * receives each total set to zero. The helper MCO is then passed through a
 * FixedPointToDoubleMcoResponseProcessor, and only when that returns true are the helper's rows
 * summed and written back through ValidateMCOAssignValue.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.TotalAutoSensePrintModeImpressionsCounts
{
    public class TaspmicMcoResponseProcessor : McoResponseProcessor
    {
        public TaspmicMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessImpressionsCountsByAutoSensePrintMode(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapNetworkLib.EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This method process mapped data for impression counts by auto-sense print mode.
        /// </summary>
        /// <param name="mcoName">mco name</param>
        private void ProcessImpressionsCountsByAutoSensePrintMode(string mcoName)
        {
            double blankSidesTotal = 0;
            double colorImpressionsTotal = 0;
            double monochromeImpressionsTotal = 0;
            double totalImpressionsTotal = 0;
            var fptdmcRP = new FixedPointToDoubleMcoResponseProcessor(McoResponse, operationType);
            // SingleOrDefault throws if two response keys share the requested name, and if none
            // matches, the .Value access throws; both cases end in the catch in Process.
            List<Mco> subMco = mcoResponse.McoResponses.Keys.SingleOrDefault(r => r.Name.Equals(mcoName)).Value as List<Mco>;
            Mco ImpressionsCountsByAutoSensePrintMode = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsByAutoSensePrintMode");

            // Seeding with zero makes the four totals exist even when the conversion below returns
            // false or the helper has no Impressions entry.
            ValidateMCOAssignValue("ImpressionsBlankSides", ref subMco, blankSidesTotal);
            ValidateMCOAssignValue("ImpressionsColorImpressions", ref subMco, colorImpressionsTotal);
            ValidateMCOAssignValue("ImpressionsMonochromeImpressions", ref subMco, monochromeImpressionsTotal);
            ValidateMCOAssignValue("ImpressionsTotalImpressions", ref subMco, totalImpressionsTotal);

            // The sums are read only after the fixed-point processor reports success; otherwise
            // the zero totals stand.
            if (fptdmcRP.Process(ImpressionsCountsByAutoSensePrintMode.Name))
            {
                var subMcoList = ImpressionsCountsByAutoSensePrintMode.Value as List<Mco>;
                if (subMcoList != null)
                {
                    // The four sums are not reset between helper sub-MCOs, so rows from every
                    // sub-MCO up to and including the one named Impressions are counted. For
                    // example, 40 colour impressions in an earlier sub-MCO and 60 in Impressions
                    // write 100.
                    foreach (var mediaSizeSubMco in subMcoList)
                    {
                        foreach (var vals in mediaSizeSubMco.Value as Collection<List<Mco>>)
                        {
                            foreach (var item in vals)
                            {
                                switch (item.Name)
                                {
                                    case "BlankSides":
                                        blankSidesTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    case "ColorImpressions":
                                        colorImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    case "MonochromeImpressions":
                                        monochromeImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    case "TotalImpressions":
                                        totalImpressionsTotal += ReturnValueForItemNotSupported.ReturnValueForItemNotSupported.CheckedItemSupportedValue(item);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        // Only the sub-MCO named Impressions triggers the write-back, so rows
                        // summed after it are stored only if another sub-MCO with that name
                        // follows.
                        if (mediaSizeSubMco.Name.Equals("Impressions"))
                        {
                            ValidateMCOAssignValue("ImpressionsBlankSides", ref subMco, blankSidesTotal);
                            ValidateMCOAssignValue("ImpressionsColorImpressions", ref subMco, colorImpressionsTotal);
                            ValidateMCOAssignValue("ImpressionsMonochromeImpressions", ref subMco, monochromeImpressionsTotal);
                            ValidateMCOAssignValue("ImpressionsTotalImpressions", ref subMco, totalImpressionsTotal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method checks and assigns the value for sub-mco mapping 
        /// </summary>
        /// <param name="McoName">Sub-mco</param>
        /// <param name="subMcos">Sub-mco list</param>
        /// <param name="counterValue">counter value</param>
        /// <returns>Sub-mco list after processing</returns>
        private List<Mco> ValidateMCOAssignValue(string McoName, ref List<Mco> subMcos, double counterValue)
        {
            // A null list is left as it is and returned as null. An existing entry with the name
            // only has its value replaced, and SingleOrDefault throws if two entries share the
            // name. Otherwise a new entry is appended, and every entry lacking metadata then gets
            // double metadata. The same list is returned to the caller.
            if (subMcos != null)
            {
                if (subMcos.SingleOrDefault(r => r.Name.Equals(McoName)) != null)
                {
                    subMcos.SingleOrDefault(r => r.Name.Equals(McoName)).Value = counterValue;
                }
                else
                {
                    subMcos.Add(new Mco(McoName, counterValue, McoType.Simple));
                    foreach (var subMco in subMcos)
                    {
                        if (subMco.Metadata == null)
                            subMco.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(subMco);
                    }
                }
            }
            return subMcos;
        }
    }
}
