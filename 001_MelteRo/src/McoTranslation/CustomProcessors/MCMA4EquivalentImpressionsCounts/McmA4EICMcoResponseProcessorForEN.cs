using System;
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.MCMA4EquivalentImpressionsCounts
{
    /// <summary>
    /// MCM A4 Equivalent Impressions Counts Custom Response Processor Class
    /// </summary>
    public class McmA4EICMcoResponseProcessorForEN : McoResponseProcessor
    {
        double IaccentColorOffice, PaccentColorOffice, CaccentColorOffice, FaccentColorOffice; //ColorOffice MCOs
        double IfullColorOffice, PfullColorOffice, CfullColorOffice, FfullColorOffice; //ColorOffice MCOs

        double IaccentColorPro, PaccentColorPro, CaccentColorPro, FaccentColorPro; //ColorPro MCOs
        double IfullColorPro, PfullColorPro, CfullColorPro, FfullColorPro; //ColorPro MCOs

        double IaccentColorPres, PaccentColorPres, CaccentColorPres, FaccentColorPres; //ColorPres MCOs
        double IfullColorPres, PfullColorPres, CfullColorPres, FfullColorPres; //ColorPres MCOs

        double IaccentColorMax, PaccentColorMax, CaccentColorMax, FaccentColorMax; //ColorMax MCOs
        double IfullColorMax, PfullColorMax, CfullColorMax, FfullColorMax; //ColorMax MCOs

        /// <summary>
        /// McmA4EquivalentImpressionsCountsMcoResponseProcessor Constructor
        /// </summary>
        /// <param name="mcoResponse">MCO Response</param>
        /// <param name="operationType">Request Operation Type</param>
        public McmA4EICMcoResponseProcessorForEN(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process data
        /// </summary>
        /// <param name="mcoName">MCO Name</param>
        /// <returns>true if success, else false</returns>
        public override bool Process(string mcoName)
        {
            // Any exception in the translation is logged with device and item context and reported
            // as false instead of reaching the caller.
            try
            {
                ProcessMCMA4EquivalentImpressionsCounts(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // The null-conditional reads keep a missing device description from throwing
                // inside the handler; model and serial then log as empty text.
                EapLog.McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Nothing is summed and no aggregate items are added unless the fixed-point conversion
        /// succeeds.
        /// </summary>
        private void ProcessMCMA4EquivalentImpressionsCounts(string mcoName)
        {
            // The fixed-point conversion must run first: each (double) cast below is an unboxing
            // that throws InvalidCastException unless the value is already a boxed double.
            if (new FixedPointToDoubleMcoResponseProcessor(this.mcoResponse, this.operationType).Process(mcoName))
            {
                // If no MCMA4EquivalentImpressionsCounts key exists, FirstOrDefault yields null
                // and reading Value throws, which Process turns into false. A value that is not a
                // List<Mco> skips the summing.
                List<Mco> mco = mcoResponse.McoResponses.Keys.FirstOrDefault(m => m.Name == "MCMA4EquivalentImpressionsCounts").Value as List<Mco>;
                if (mco != null)
                {
                    foreach (Mco mc in mco)
                    {
                        string mcoNameValue = mc.Name;
                        // Names not listed here, including the aggregate names added below, are
                        // ignored, so aggregates already in the list are never fed back into the
                        // sums.
                        switch (mcoNameValue)
                        {
                            //MCM A4 EIC Impressions Counts for Office
                            case "ImpressionsAccentColorOfficeImpressions":
                                //Ip accent color Office
                                IaccentColorOffice = (double)mc.Value;
                                break;
                            case "ImpressionsFullColorOfficeImpressions":
                                //Ip full color Office
                                IfullColorOffice = (double)mc.Value;
                                break;

                            //MCM A4 EIC Impressions Counts for Pro
                            case "ImpressionsAccentColorProImpressions":
                                //Ip accent color Pro
                                IaccentColorPro = (double)mc.Value;
                                break;
                            case "ImpressionsFullColorProImpressions":
                                //Ip full color Pro
                                IfullColorPro = (double)mc.Value;
                                break;

                            //MCM A4 EIC Impressions Counts for PrO Pres
                            case "ImpressionsAccentColorPresImpressions":
                                //Ip accent color PrO Pres
                                IaccentColorPres = (double)mc.Value;
                                break;
                            case "ImpressionsFullColorPresImpressions":
                                //Ip full color PrO Pres
                                IfullColorPres = (double)mc.Value;
                                break;

                            case "ImpressionsAccentColorMaxImpressions":
                                //Ip accent color Max
                                IaccentColorMax = (double)mc.Value;
                                break;
                            case "ImpressionsFullColorMaxImpressions":
                                //Ip full color Max
                                IfullColorMax = (double)mc.Value;
                                break;

                            //MCM A4 EIC Printed Other Impressions Counts for Office
                            case "PrintOtherImpressionsAccentColorOfficeImpressions":
                                //Pp accent color Office
                                PaccentColorOffice = (double)mc.Value;
                                break;
                            case "PrintOtherImpressionsFullColorOfficeImpressions":
                                //Pp full color Office
                                PfullColorOffice = (double)mc.Value;
                                break;

                            //MCM A4 EIC Printed Other Impressions Counts for Pro
                            case "PrintOtherImpressionsAccentColorProImpressions":
                                //Pp accent color Pro
                                PaccentColorPro = (double)mc.Value;
                                break;
                            case "PrintOtherImpressionsFullColorProImpressions":
                                //Pp full color Pro
                                PfullColorPro = (double)mc.Value;
                                break;

                            //MCM A4 EIC Printed Other Impressions Counts for PrO Pres
                            case "PrintOtherImpressionsAccentColorPresImpressions":
                                //Pp accent color PrO Pres
                                PaccentColorPres = (double)mc.Value;
                                break;
                            case "PrintOtherImpressionsFullColorPresImpressions":
                                //Pp full color PrO Pres
                                PfullColorPres = (double)mc.Value;
                                break;

                            case "PrintOtherImpressionsAccentColorMaxImpressions":
                                //Pp accent color Max
                                PaccentColorMax = (double)mc.Value;
                                break;
                            case "PrintOtherImpressionsFullColorMaxImpressions":
                                //Pp full color Max
                                PfullColorMax = (double)mc.Value;
                                break;

                            //MCM A4 EIC Copied Impressions Counts for Office
                            case "CopyImpressionsAccentColorOfficeImpressions":
                                //C accent color Office
                                CaccentColorOffice = (double)mc.Value;
                                break;
                            case "CopyImpressionsFullColorOfficeImpressions":
                                //C full color Office
                                CfullColorOffice = (double)mc.Value;
                                break;

                            //MCM A4 EIC Copied Impressions Counts for Pro
                            case "CopyImpressionsAccentColorProImpressions":
                                //C accent color Pro
                                CaccentColorPro = (double)mc.Value;
                                break;
                            case "CopyImpressionsFullColorProImpressions":
                                //C full color Pro
                                CfullColorPro = (double)mc.Value;
                                break;

                            //MCM A4 EIC Copied Impressions Counts for PrO Pres
                            case "CopyImpressionsAccentColorPresImpressions":
                                //C accent color PrO Pres
                                CaccentColorPres = (double)mc.Value;
                                break;
                            case "CopyImpressionsFullColorPresImpressions":
                                //C full color PrO Pres
                                CfullColorPres = (double)mc.Value;
                                break;

                            case "CopyImpressionsAccentColorMaxImpressions":
                                //C accent color Max
                                CaccentColorMax = (double)mc.Value;
                                break;
                            case "CopyImpressionsFullColorMaxImpressions":
                                //C full color Max
                                CfullColorMax = (double)mc.Value;
                                break;

                            //MCM A4 EIC Fax In Impressions Counts for Office
                            case "FaxInImpressionsAccentColorOfficeImpressions":
                                //F accent color Office
                                FaccentColorOffice = (double)mc.Value;
                                break;
                            case "FaxInImpressionsFullColorOfficeImpressions":
                                //F full color Office
                                FfullColorOffice = (double)mc.Value;
                                break;

                            //MCM A4 EIC Fax In Impressions Counts for Pro
                            case "FaxInImpressionsAccentColorProImpressions":
                                //F accent color Pro
                                FaccentColorPro = (double)mc.Value;
                                break;
                            case "FaxInImpressionsFullColorProImpressions":
                                //F full color Pro
                                FfullColorPro = (double)mc.Value;
                                break;

                            case "FaxInImpressionsAccentColorPresImpressions":
                                //F accent color PrO Pres
                                FaccentColorPres = (double)mc.Value;
                                break;
                            case "FaxInImpressionsFullColorPresImpressions":
                                //F full color PrO Pres
                                FfullColorPres = (double)mc.Value;
                                break;

                            case "FaxInImpressionsAccentColorMaxImpressions":
                                //F accent color Max
                                FaccentColorMax = (double)mc.Value;
                                break;
                            case "FaxInImpressionsFullColorMaxImpressions":
                                //F full color Max
                                FfullColorMax = (double)mc.Value;
                                break;
                        }
                    }

                    //Add Custom MCO's
                    UpdateImpressionsCounter(mco, "CopyImpressionsAccentColorImpressions", (CaccentColorOffice + CaccentColorPro + CaccentColorPres + CaccentColorMax));
                    UpdateImpressionsCounter(mco, "CopyImpressionsFullColorImpressions", (CfullColorOffice + CfullColorPro + CfullColorPres + CfullColorMax));

                    UpdateImpressionsCounter(mco, "FaxInImpressionsAccentColorImpressions", FaccentColorOffice + FaccentColorPro + FaccentColorPres + FaccentColorMax);
                    UpdateImpressionsCounter(mco, "FaxInImpressionsFullColorImpressions", FfullColorOffice + FfullColorPro + FfullColorPres + FfullColorMax);

                    UpdateImpressionsCounter(mco, "ImpressionsAccentColorImpressions", IaccentColorOffice + IaccentColorPro + IaccentColorPres + IaccentColorMax);
                    UpdateImpressionsCounter(mco, "ImpressionsFullColorImpressions", IfullColorOffice + IfullColorPro + IfullColorPres + IfullColorMax);

                    UpdateImpressionsCounter(mco, "PrintOtherImpressionsAccentColorImpressions", PaccentColorOffice + PaccentColorPro + PaccentColorPres + PaccentColorMax);
                    UpdateImpressionsCounter(mco, "PrintOtherImpressionsFullColorImpressions", PfullColorOffice + PfullColorPro + PfullColorPres + PfullColorMax);
                }
            }
        }

        /// <summary>
        /// Writes one aggregate into the sub-MCO list. An existing item of that name gets the
        /// unrounded value, plus metadata if it had none. A missing item is added only for a
        /// nonzero value, and adding it also rounds every item in the list.
        /// </summary>
        private void UpdateImpressionsCounter(List<Mco> subMcoList, string mcoName, double value)
        {
            // SingleOrDefault throws InvalidOperationException if two items share the name, which
            // fails the whole Process call.
            Mco subMco = subMcoList.Where(x => x.Name == mcoName).SingleOrDefault();
            if (subMco == null)
            {
                // A zero total adds nothing, so a device reporting no impressions of a kind gets
                // no aggregate item for it.
                if (!value.Equals(0))
                {
                    subMcoList.Add(new Mco(mcoName, value, McoType.Simple));
                    foreach (Mco mco in subMcoList)
                    {
                        mco.Value = Math.Round(Convert.ToDouble(mco.Value), 2);
                        if (mco.Metadata == null)
                        {
                            // Metadata is attached only where absent, so metadata already on
                            // device items is kept.
                            mco.Metadata = McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(mco);
                        }
                    }
                }
            }
            else
            {
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = McoTranslation.CustomProcessors.ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForDouble(subMco);
                }
                subMco.Value = value;
            }
        }
    }
}
