/*
 * Turns the device's per-media-size impression records into A4-equivalent monochrome, color and
 * total impression counts, and writes them as sub-items of the requested impressions item. Process
 * wraps the work so that any exception is logged and reported as false rather than thrown.
 * ProcessA4EquivalentImpressionsCounts reads three helper responses: the per-size records, the
 * duplex-counting flag and color support. It seeds the result sub-items with zero, then sums each
 * record's counters times its unit factor, and finally removes the helper responses. The seven
 * double fields hold one record's counters at a time; ResetValues clears them between records, and
 * ValidateMcoAssignValue creates or updates each result sub-item.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.A4EquivalentImpressionsCounts
{
    internal class A4EquivalentImpressionsMcoResponseProcessor :  McoResponseProcessor
    {
        #region Fields
        /// <summary>
        /// Counters for the record being summed. They are cleared before each record and read by
        /// the formulas once that record's items are scanned.
        /// </summary>
        private double simplexColor;
        private double simplexMono;
        private double simplexUnits;
        private double duplexMono;
        private double duplexColor;
        private double duplexImageMono;
        private double duplexImageColor;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="A4EquivalentImpressionsMcoResponseProcessor"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public A4EquivalentImpressionsMcoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }
        /// <summary>
        /// Performs response translation for a4 equivalent impressions counts.
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        /// <returns>true or false indicating success or failure</returns>

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessA4EquivalentImpressionsCounts(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure ends up here, including the InvalidOperationException from duplicate
                // sub-item names and cast failures inside the record loop, so the caller only sees
                // false.
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + GetType().Name + ",  exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Process A4 Equivalent Total Impressions Counts.
        /// </summary>
        /// <param name="mcoName">The MCO name.</param>
        private void ProcessA4EquivalentImpressionsCounts(string mcoName)
        {
            // Initializing variables for calculation.
            double totalMonoPage = 0;
            double totalEnginePage = 0;
            double totalColorPage = 0;
            string Mediasizename = string.Empty;
            var sheetSizelist = new System.Collections.Generic.List<string>();

            // Without the requested item there is nothing to write into, so the method logs at
            // debug level and returns before touching the helper responses.
            var imp = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);
            // Return if the response for impressions MCO is not found.
            if (imp == null)
            {
                EapLog.McoTranslationLog.Debug("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + GetType().Name + ", item=" + mcoName + ", message=Item not present in the item responses.");
                return;
            }

            System.Collections.Generic.List<Mco> impSubMcos;
            // A null value is replaced by a new list stored back on the item, so the sub-items
            // added below stay attached to the response.
            if (imp.Value == null)
            {
                impSubMcos = new System.Collections.Generic.List<Mco>();
                imp.Value = impSubMcos;
            }
            else
            {
                impSubMcos = imp.Value as System.Collections.Generic.List<Mco>;
            }

            var impcounter = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionsCountsHelper");
            var duplexCounter = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ImpressionBasedDuplexCountSupported");
            // The flag is compared to the strings "True" and "False" later; a missing helper or a
            // null value counts as "False".
            string isImpDuplex = duplexCounter?.Value?.ToString() ?? "False";

            // Every result sub-item is seeded with zero first, so it exists with metadata even
            // when the helper records are missing and the loop below never runs.
            ValidateMcoAssignValue("ImpressionsTotalImpressions", ref impSubMcos, totalMonoPage);
            ValidateMcoAssignValue("ImpressionsMonochromeImpressions", ref impSubMcos, totalEnginePage);

            // To get total impression count with color
            var colorSupport = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "ColourSupport");

            var IsColorPrinter = colorSupport?.Value?.ToString() ?? "False";
            // The color sub-item is created only when the color-support value is present and not
            // "False".
            if (IsColorPrinter != "False")
            {
                ValidateMcoAssignValue("ImpressionsColorImpressions", ref impSubMcos, totalColorPage);
            }

            // If the helper response is absent or not a list of items, the counts stay at their
            // zero seeds and the item result is not updated here.
            if (impcounter?.Value is System.Collections.Generic.List<Mco> subMcos)
            {
                foreach (var curSubmco in subMcos)
                {
                    // Each helper sub-item must hold a collection of records; any other value
                    // makes this cast yield null, and the foreach then throws, which Process
                    // catches.
                    foreach (var foundRecord in curSubmco.Value as Collection<System.Collections.Generic.List<Mco>>)
                    {
                        ResetValues();
                        // The size name added here is the one left over from the previous record
                        // (empty for the first record). Items are skipped whenever the current
                        // size name is already in this list, so a size counts only the items that
                        // come after its MediaSizeName entry, and a size seen in an earlier record
                        // contributes nothing.
                        sheetSizelist.Add(Mediasizename);
                        foreach (var submcoitem in foundRecord)
                        {
                            if (submcoitem.Name == "MediaSizeName")
                            {
                                Mediasizename = submcoitem.Value.ToString();
                            }
                            if (sheetSizelist.Contains(Mediasizename))
                                continue;

                            switch (submcoitem.Name)
                            {
                                case "SimplexColor":
                                    simplexColor += Convert.ToDouble(submcoitem.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "SimplexMono":
                                    simplexMono += Convert.ToDouble(submcoitem.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "SimplexUnits":
                                    // The string's bytes under the default encoding are reversed
                                    // on little-endian hosts, so they are read as big-endian, and
                                    // the first four bytes become a float. Unlike the other
                                    // counters, this value replaces the earlier one instead of
                                    // adding to it.
                                    var digitalBytesSimplexUnits = System.Text.Encoding.Default.GetBytes(submcoitem.Value.ToString());
                                    if (BitConverter.IsLittleEndian)
                                        digitalBytesSimplexUnits = Enumerable.Reverse(digitalBytesSimplexUnits).ToArray();
                                    simplexUnits = BitConverter.ToSingle(digitalBytesSimplexUnits, 0);
                                    break;
                                case "DuplexMono":
                                    duplexMono += Convert.ToDouble(submcoitem.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "DuplexColor":
                                    duplexColor += Convert.ToDouble(submcoitem.Value);
                                    break;
                                case "Duplex1ImageMono":
                                    duplexImageMono += Convert.ToDouble(submcoitem.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case "Duplex1ImageColor":
                                    duplexImageColor += Convert.ToDouble(submcoitem.Value, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                            }
                        }

                        // With impression-based duplex counting, every duplex count is already an
                        // impression count. Example: simplexMono 10, duplexMono 5, units 1 adds 15
                        // mono pages.
                        if (isImpDuplex == "True")
                        {
                            totalMonoPage += simplexMono * simplexUnits + duplexMono * simplexUnits;
                            totalColorPage += simplexColor * simplexUnits + duplexColor * simplexUnits;
                        }

                        // Otherwise a duplex count is taken as two impressions, less the one-image
                        // duplex sheets. Example: simplexMono 10, duplexMono 5, duplexImageMono 2,
                        // units 1 gives 10 + 10 - 2 = 18. A flag that is neither "True" nor
                        // "False" adds nothing.
                        if (isImpDuplex == "False")
                        {
                            totalMonoPage += (simplexMono * simplexUnits) + (duplexMono * (simplexUnits * 2)) - (duplexImageMono * simplexUnits);
                            totalColorPage += (simplexColor * simplexUnits) + (duplexColor * (simplexUnits * 2)) - (duplexImageColor * simplexUnits);
                        }
                    }
                    // The totals build up across every helper sub-item and every record without
                    // being reset, but they are written to the result only when the sub-item is
                    // named "Impressions". The total is mono plus color.
                    if (curSubmco.Name.Equals("Impressions"))
                    {
                        if (IsColorPrinter != "False")
                        {
                            ValidateMcoAssignValue("ImpressionsColorImpressions", ref impSubMcos, totalColorPage);
                        }
                        ValidateMcoAssignValue("ImpressionsMonochromeImpressions", ref impSubMcos, totalMonoPage);
                        ValidateMcoAssignValue("ImpressionsTotalImpressions", ref impSubMcos, totalMonoPage + totalColorPage);
                    }
                    // The item is marked successful once per helper sub-item, whether or not that
                    // sub-item was "Impressions".
                    mcoResponse.UpdateMcoResponse(imp, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                }
            }

            // The helper responses exist only to feed this calculation, so they are removed from
            // the response before it is returned.
            mcoResponse.RemoveMcoResponse(impcounter);
            mcoResponse.RemoveMcoResponse(duplexCounter);
            mcoResponse.RemoveMcoResponse(colorSupport);
        }

        /// <summary>
        /// Resets the instance variables.
        /// </summary>
        private void ResetValues()
        {
            simplexMono = 0;
            simplexColor = 0;
            simplexUnits = 0;
            duplexMono = 0;
            duplexColor = 0;
            duplexImageMono = 0;
            duplexImageColor = 0;
        }

        /// <summary>
        /// Validate assign value for submco counter.
        /// </summary>
        /// <param name="subMcoName">The sub MCO name.</param>
        /// <param name="subMcos">The sub MCOs.</param>
        /// <param name="counterValue">The counter value.</param>
        /// <exception cref="System.InvalidOperationException">if Incoming sub Mco found more than one</exception>
        private static void ValidateMcoAssignValue(string subMcoName, ref System.Collections.Generic.List<Mco> subMcos, double counterValue)
        {
            // SingleOrDefault throws InvalidOperationException when two sub-items share the name.
            // This happens before any value is written.
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) != null)
            {
                // The fallback to a new item is not reached, because the condition above already
                // found an existing one.
                var subMco = subMcos.SingleOrDefault(r => r.Name.Equals(subMcoName)) ??
                             new Mco(subMcoName, null, McoType.Simple);
                subMco.Value = counterValue;
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                }
            }
            else
            {
                // Because the parameter is passed by ref, the new list is assigned to the caller's
                // variable.
                if (subMcos == null)
                    subMcos = new System.Collections.Generic.List<Mco>();

                subMcos.Add(new Mco(subMcoName, counterValue, McoType.Simple));
                // Every sub-item without metadata gets double metadata, including sub-items this
                // method did not add.
                foreach (var subMco in subMcos)
                {
                    if (subMco.Metadata == null)
                    {
                        subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                    }
                }
            }
        }
    }
}
