/*
 * Reads billing counters and consumable states from Sharp-family devices over SNMP and turns them
 * into TrackedInfo elements under piles supplied by DeviceTemplate. Most page counters have no
 * fixed OID: loadHrDeviceTable first walks the device table and stores each device description
 * with its index in HrDeviceMap. getDynamicOid then builds counter OIDs from that index, so the
 * table must be loaded before any counter query that uses it. Toner, maintenance and waste
 * readings are mapped from raw levels, including negative status codes, to alert strings or
 * percentages. Query failures are logged, then either swallowed per counter or rethrown as
 * EapMpsBillingNoDataAddedException, so one missing counter does not stop the rest.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Abstract base for device-specific subclasses; it supplies query helpers they call, overrides
    /// the toner query and firmware OID, and overrides DoEioInfoQueries and GetModelNumber.
    /// </summary>
    public abstract class SharpTemplate : DeviceTemplate
    {
        /// <summary>
        /// Supplied to the base class through the DeviceFirmwareVersionOid override below.
        /// </summary>
        private static readonly string kOidSharpDeviceFirmwareVersion = "1.3.6.1.2.1.43.15.1.1.6.1.1";

        // Definitions related to color consumables tables
        public static readonly string KOidSharpPrtMarkerSuppliesDescrip = "1.3.6.1.2.1.43.11.1.1.6.1.";
        /// <summary>
        /// Like the description prefix above, the level and capacity prefixes end in a dot, so a
        /// supply unit index is appended directly, as getWasteConsumable does.
        /// </summary>
        public static readonly string KOidSharpPrtMarkerSuppliesLevel = "1.3.6.1.2.1.43.11.1.1.9.1.";
        public static readonly string KOidSharpPrtMarkerSuppliesMaxCapacity = "1.3.6.1.2.1.43.11.1.1.8.1.";
        /// <summary>
        /// Upper bound on the rows loadHrDeviceTable probes; rows 1 to 25 are tried and the loop
        /// stops earlier at the first failed row.
        /// </summary>
        private readonly int KMaxDeviceTableSize = 25;

        /// <summary>
        /// Each row is a model name in column 0 and its model number in column 1; GetModelNumber
        /// compares column 0 against ModelName, ignoring case.
        /// </summary>
        private readonly string[][] modelNameToNumberTable = new string[][]
        {
            new string[] { "HP Color MFP S951dn", "F1J60A" },
            new string[] { "HP Color MFP S962dn", "F1J61A" },
            new string[] { "HP Color MFP S970dn", "F1J62A" },
            new string[] { "HP MFP S956dn", "F1J63A" }
        };

        /// <summary>
        /// Read by the base class when it queries the firmware version.
        /// </summary>
        protected override string DeviceFirmwareVersionOid { get; } = kOidSharpDeviceFirmwareVersion;

        // a mapping of String device name to the index this is used to provide a quicker lookup for the counter retrieval
        private readonly Dictionary<string, int> HrDeviceMap = new Dictionary<string, int>();
        
        // static constants
        private const string KDeviceDescrFax = "FACSIMILE EXPANSION KIT";
        /// <summary>
        /// These description constants are HrDeviceMap keys, so each must equal the description
        /// text the device returns; the dictionary uses the default case-sensitive string
        /// comparison.
        /// </summary>
        private const string KDeviceDescrNetworkScanner = "NETWORK SCANNER";
        private const string KDeviceDescrCopier = "COPIER";
        private const string KDeviceDescrMultiFunctionalDevice = "MULTI-FUNCTIONAL DEVICE";

        /// <summary>
        /// Row number is appended after a dot by loadHrDeviceTable, so ".3" reads the third row's
        /// description.
        /// </summary>
        public static readonly string KOidSharpHrDeviceDescr = "1.3.6.1.2.1.25.3.2.1.3";
        /// <summary>
        /// Same row numbering as the description OID; the value read here is the index stored in
        /// HrDeviceMap.
        /// </summary>
        public static readonly string KOidSharpHrDeviceIndex = "1.3.6.1.2.1.25.3.2.1.1";

        protected static readonly int KCounterTypeDocument = 4; //counter type index for Copied Document / Printed Document

        /// <summary>
        /// Prefix for every counter OID built by getDynamicOid, followed by device index, counter
        /// class and counter type.
        /// </summary>
        public static readonly string KOidSharpPageCounterBase = "1.3.6.1.4.1.2385.1.1.19.2.1.3";
        /// <summary>
        /// Converts a raw supply level into a percentage string or an alert word and adds it as the
        /// toner level element. Example: level 40 with max 80 gives (40*100)/80 = 50 and reports
        /// "50"; level 120 with max 100 gives 120, outside 0 to 100, so it reports unknown. Integer
        /// division truncates, so level 1 with max 3 reports "33".
        /// </summary>
        protected override void queryToner_Ink_Levels(TrackedInfo tonerInfoElement, string levelOidToQuery, string maxOidToQuery)
        {
            try
            {
                // Both OID arguments are the same string; a reply that is not an integer makes
                // int.Parse throw FormatException, which neither catch block below handles, so it
                // leaves the method.
                int level = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery));
                int levelpct = level;
                string tonerLevelStatus;
                if (0 <= level)
                {
                    // Max is only queried for a non-negative level, so a negative level costs one
                    // device query.
                    int max = int.Parse(QueryIntegerObject(maxOidToQuery, maxOidToQuery));
                    // A zero or negative capacity cannot give a percentage, so the status falls to
                    // unknown rather than dividing by zero.
                    if (0 < max)
                    {
                        levelpct = (level * 100) / max;
                        if (100 < levelpct || 0 > levelpct)
                        {
                            if (-3 == levelpct)
                            {
                                tonerLevelStatus = SnmpDefs.kALERT_LOW;
                            }
                            else
                            {
                                tonerLevelStatus = SnmpDefs.kALERT_UNKNOWN;
                            }
                        }
                        else
                        {
                            tonerLevelStatus = levelpct.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        tonerLevelStatus = SnmpDefs.kALERT_UNKNOWN;
                    }
                }
                else
                {
                    // Here levelpct still equals the raw level, so a device reporting -3 maps to
                    // low and every other negative code maps to unknown.
                    if (-3 == levelpct)
                    {
                        tonerLevelStatus = SnmpDefs.kALERT_LOW;
                    }
                    else
                    {
                        tonerLevelStatus = SnmpDefs.kALERT_UNKNOWN;
                    }
                }

                // Applied after the branches, so a full 100 percent is reported as the OK alert
                // instead of the text "100".
                if (100 == levelpct)
                {
                    tonerLevelStatus = SnmpDefs.kALERT_OK;
                }

                AddTextInfo(tonerInfoElement,
                            ApplianceDefs.kTONERLEVEL_ELEMENT,
                            tonerLevelStatus);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                // Both failures are rethrown as the no-data exception, which tells the caller
                // nothing was added for this supply; the unsupported case must come first because
                // it is caught before the broader query exception.
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=queryToner_Ink_Levels, address=" + Address?.HostAddress + ", message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + e.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=queryToner_Ink_Levels, address=" + Address?.HostAddress + ", message=No data added, exception=" + e.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }
        /// <summary>
        /// Maps a maintenance kit reading into one maintenance kit element: 100 or above means out,
        /// 0 to 99 is reported as the number itself, -3 is low, -1 is failure, and any other
        /// negative code such as -2 is unknown.
        /// </summary>
        protected void queryMaintenanceKitsCheckForNeg2(TrackedInfo consumableElement,
                                                        string levelOidToQuery, string maxOidToQuery,
                                                        bool invertLogic)
        {
            try
            {
                int level = int.Parse(QueryIntegerObject(levelOidToQuery, levelOidToQuery));

                // Chapter 3.3.10 DeviceUserInterface r5.7
                string tonerOutLevel;
                // The comparison is 100 or more, so a usage reading of 100 reports out, unlike the
                // toner method where 100 reports OK.
                if (100 <= level)
                {
                    tonerOutLevel = SnmpDefs.kALERT_OUT;
                }
                else if (0 <= level)
                {
                    tonerOutLevel = level.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    switch (level)
                    {
                        case -3:  //-3 = Almost Empty
                            tonerOutLevel = SnmpDefs.kALERT_LOW;
                            break;
                        case -1:  // -1 = Cannot detect
                            tonerOutLevel = SnmpDefs.kALERT_FAILURE;
                            break;
                        default:
                            tonerOutLevel = SnmpDefs.kALERT_UNKNOWN;
                            break;
                    }
                }

                AddTextInfo(consumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, tonerOutLevel);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                // Failures are logged with the level OID and turned into the no-data exception, as
                // in the toner query.
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=queryMaintenanceKitsCheckForNeg2, address=" + Address?.HostAddress + ", message=Unsupported OID, oid=" + levelOidToQuery + ", exception=" + e.Message);
                throw new EapMpsBillingNoDataAddedException("Unsupported OID " + levelOidToQuery);
            }
            catch (EapMpsBillingDeviceQueryException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=queryMaintenanceKitsCheckForNeg2, address=" + Address?.HostAddress + ", message=No data added, exception=" + e.Message);
                throw new EapMpsBillingNoDataAddedException("No data added");
            }
        }
        /// <summary>
        /// Credentials and address are passed straight to DeviceTemplate; this class adds no
        /// construction state, and HrDeviceMap starts empty until loadHrDeviceTable runs.
        /// </summary>
        protected SharpTemplate(global::EapNetworkLib.NetLibDeviceCredentials credentials, DeviceAddress address) : base(credentials, address)
        {
        }
        /// <summary>
        /// Writes the total page count into a new element and sets it as the total page count child
        /// of the given element; no exception is caught, so a failed query propagates to the
        /// caller.
        /// </summary>
        protected void querySharpEnginePageCount(TrackedInfo pageCountsElement)
        {
            TrackedInfo newPageCounts = new TrackedInfo
            {
                Value = QueryIntegerObject(SnmpDefs.kOID_CANON_TOTAL1_COUNT, SnmpDefs.kOID_CANON_TOTAL1_COUNT)
            };
            // The attribute marks this total as sourced from a page counter rather than an image
            // counter.
            newPageCounts.setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE, ApplianceDefs.kATTR_PAGECOUNT);
            pageCountsElement.setElement(ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, newPageCounts);
        }
        /// <summary>
        /// Adds the duplex total to the page count element; an unsupported OID is only logged and
        /// no element is added, while other query exceptions propagate.
        /// </summary>
        protected void querySharpDuplexPageCount(TrackedInfo pageCountsElement)
        {
            try
            {
                AddTextInfo(pageCountsElement, ApplianceDefs.kTOTALDUPLEXCOUNT_ELEMENT,
                            QueryIntegerObject(SnmpDefs.kOID_CANON_DUPLEX_COUNT, SnmpDefs.kOID_CANON_DUPLEX_COUNT));
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpCopyTotal, address=" + Address?.HostAddress + ", message=Unsupported OID, oid=" + SnmpDefs.kOID_CANON_DUPLEX_COUNT + " exception=" + e.Message);
            }
        }
        /// <summary>
        /// Adds two color print counters, large and small format, each read from an OID built from
        /// the multi-functional device row. getDynamicOid is not guarded here, so a description
        /// missing from HrDeviceMap throws KeyNotFoundException to the caller.
        /// </summary>
        protected void querySharpColorPageCounts(Pile root)
        {
            // Example: if the multi-functional device is mapped to index 1, this builds the base
            // OID followed by ".1.4.8255".
            string oid = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 8255);

            TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_LARGE);
            // The element is filled before it is attached, so a failed query leaves root without a
            // partial entry for this counter.
            querySharpPageCount(newPageCounts, oid);
            root.addElement(newPageCounts);

            // NOTE: This OID is refering to small _format_, not small sized paper
            oid = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 12351);

            newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_COLOR_SMALL);
            querySharpPageCount(newPageCounts, oid);
            root.addElement(newPageCounts);
        }
        /// <summary>
        /// Same pattern as the color method, with type indexes 8253 and 12349 for large and small
        /// format monochrome prints; the small entry is only queried if the large one succeeded.
        /// </summary>
        protected void querySharpBlackPageCounts(Pile root)
        {
            string oid = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 8253);

            TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_LARGE);
            querySharpPageCount(newPageCounts, oid);
            root.addElement(newPageCounts);

            // NOTE: This OID is refering to small _format_, not small sized paper
            oid = getDynamicOid(KDeviceDescrMultiFunctionalDevice, KCounterTypeDocument, 12349);

            newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_BLACK_SMALL);
            querySharpPageCount(newPageCounts, oid);
            root.addElement(newPageCounts);
        }
        /// <summary>
        /// Adds the total copy count, then, when a second counter differs from it, a monochrome
        /// entry and a color entry. Example: total 1000 and counter 61 reading 700 give a
        /// monochrome entry of 700 and a color entry of 1000 - 700 = 300. When the two are equal,
        /// only the total is added.
        /// </summary>
        protected void querySharpCopyTotal(Pile root)
        {
            string oid = getDynamicOid(KDeviceDescrCopier, KCounterTypeDocument, 60);

            TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_ALL,
                                                       ApplianceDefs.kATTR_TOTAL);

            // Counter32 values are returned as strings and parsed here; a non-numeric reply is
            // logged and rethrown as a general query exception.
            string value = QueryCounter32Object(oid, oid);
            double pagetotal;
            try
            {
                // Parsed as int, then widened to double so it can be compared and subtracted with
                // the second counter below; a value above int.MaxValue fails here as a
                // FormatException would not, because int.Parse raises OverflowException, which the
                // catch does not handle.
                pagetotal = int.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (global::System.FormatException formatEx)
            {
                EapLog.EapMpsBillingLog.Error("src=SharpTemplate, method=querySharpCopyTotal, address=" + Address?.HostAddress + ", message=Error converting " +
                                              value + " to an integer, exception=" + formatEx.Message);
                throw new EapMpsBillingDeviceQueryGeneralException("Error converting " + value + " to an integer");
            }

            // AddTextInfo returns the added element, which lets the page count source attribute be
            // set on it in the same statement.
            AddTextInfo(newPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                             pagetotal.ToString() ?? "")
                       .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                     ApplianceDefs.kATTR_PAGECOUNT);
            // The total is attached before the second counter is queried, so it is kept even if
            // the later query fails.
            root.addElement(newPageCounts);

            // Collect more data to compute monochrome/copy count and color/copy count if we have a value
            // Mono/Black:
            oid = getDynamicOid(KDeviceDescrCopier, KCounterTypeDocument, 61);
            // Counter type 61 on the copier row supplies the value reported as the monochrome copy
            // total below.
            value = QueryCounter32Object(oid, oid);
            double colorPageTotal;
            try
            {
                colorPageTotal = double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (global::System.FormatException formatEx)
            {
                EapLog.EapMpsBillingLog.Error("src=SharpTemplate, method=querySharpCopyTotal, address=" + Address?.HostAddress + ", message=Error converting " +
                                              value + " to a double, exception=" + formatEx.Message);
                throw new EapMpsBillingDeviceQueryGeneralException("Error converting " + value + " to a double");
            }

            // Exact double equality; since both values come from whole-number counters this is a
            // plain integer comparison in practice.
            if (pagetotal.Equals(colorPageTotal) == false)
            {
                newPageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_MONOCHROME,
                                     ApplianceDefs.kATTR_TOTAL);

                // This entry is tagged as an image count, while the total and the derived color
                // entry are tagged as page counts.
                AddTextInfo(newPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                                 colorPageTotal.ToString() ?? "")
                           .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                         ApplianceDefs.kATTR_IMAGECOUNT);
                root.addElement(newPageCounts);

                newPageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_COPY, ApplianceDefs.kATTR_COLOR,
                                     ApplianceDefs.kATTR_TOTAL);
                // The color count is derived, not read: total minus the counter 61 value.
                AddTextInfo(newPageCounts, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,
                                 (pagetotal - colorPageTotal).ToString() ?? "")
                           .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                                         ApplianceDefs.kATTR_PAGECOUNT);
                // This entry goes to the inherited PageCountsPile instead of the root argument
                // used for the other two entries.
                PageCountsPile.addElement(newPageCounts);
            }
        }
        protected void querySharpInFaxCounts(Pile root)
        {
        }
        protected string getTonerColor(int mfpAlertCode)
        {
            return SnmpDefs.kALERT_INVALID;
        }
        /// <summary>
        /// Returns out when every bit of either mask is set in the alert code, otherwise low.
        /// Example: code 6 with toner mask 2 gives 6 &amp; 2 = 2, so out; code 4 with masks 2 and 1
        /// gives low. A zero mask always matches, so it always yields out.
        /// </summary>
        protected string getTonerAlert(int mfpAlertCode, int tonerOutMask, int bufferOutMask)
        {
            string toner;
            if ((mfpAlertCode & tonerOutMask) == tonerOutMask || (mfpAlertCode & bufferOutMask) == bufferOutMask)
            {
                toner = SnmpDefs.kALERT_OUT;
            }
            else
            {
                toner = SnmpDefs.kALERT_LOW;
            }
            return toner;
        }
        protected bool isTonerWasteBottleAlert(int mfpAlertCode)
        {
            return false;
        }
        /// <summary>
        /// For each paper size, reads simplex and duplex counts for mono and color, records them on
        /// per-color elements, and sums them into a combined element. The three arrays are
        /// parallel: row i of each describes the same paper size, and columns are picked with the
        /// inherited KPaper constants, so monoArray and colorArray need at least as many rows as
        /// comboArray.
        /// </summary>
        protected void querySumMonoColorPaperSizeCounts(Pile root, string[][] comboArray, string[][] monoArray, string[][] colorArray)
        {
            for (int i = 0; i < comboArray.Length; i++)
            {
                bool bAdded = false;
                bool dupAdded = false;

                // All three elements are created up front but are only added to root at the end of
                // the iteration, when at least one simplex or duplex count was recorded.
                TrackedInfo combo_newPageSizeCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, comboArray[i][KPaperAttr]);
                TrackedInfo mono_newPageSizeCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, monoArray[i][KPaperAttr]);
                TrackedInfo color_newPageSizeCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, colorArray[i][KPaperAttr]);

                try
                {
                    // Negative totals are clamped to 0 by queryTotalPaperSizeCount, so a size with
                    // a zero, negative or unsupported total is skipped without querying its
                    // per-color counts.
                    float totalNum = queryTotalPaperSizeCount(comboArray[i][KPaperTotalCharge], false);
                    if (!(0 < totalNum))
                    {
                        continue; //no sheets of this size were printed continue with the next paper size
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpCopyTotal, address=" + Address?.HostAddress + ", message=Unsupported OID, exception=" + e.Message);
                    continue; //total count unsupported, continue with the next paper size
                }

                // Mono and color simplex and duplex counts are summed into the combined count.
                // Try-catch are written so that it would not stop the next paper size
                try
                {
                    // Below condition are true for 'normal usages'
                    if (monoArray[i][KPaperSimplexCount] != null &&
                        monoArray[i][KPaperSimplexUnit] != null &&
                        colorArray[i][KPaperSimplexCount] != null) //All three should have values
                    {
                        // The unit is read once from the mono row and reused for mono, color and
                        // combined simplex elements.
                        string simplexUnit = QueryFloatObject(monoArray[i][KPaperSimplexUnit], false, "kPAPER_SIMPLEX_UNIT");
                        int simplexCount;
                        try
                        {
                            // queryPaperSizeCount already writes the count element; a negative
                            // reading is kept on the mono element but counted as 0 in the sum.
                            simplexCount = queryPaperSizeCount(mono_newPageSizeCounts,
                                                               monoArray[i][KPaperSimplexCount],
                                                               ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
                            AddTextInfo(mono_newPageSizeCounts, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, simplexUnit);
                            simplexCount = simplexCount >= 0 ? simplexCount : 0;
                            bAdded = true;
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                        {
                            // With the mono OID unsupported, the color count alone can still form
                            // the combined simplex total.
                            simplexCount = 0;
                        }

                        int colorSimplex;
                        try
                        {
                            // Example: mono 10 and color 5 give a combined simplex count of 15; a
                            // negative color reading is left out of the sum.
                            colorSimplex = queryPaperSizeCount(color_newPageSizeCounts,
                                                                        colorArray[i][KPaperSimplexCount],
                                                                        ApplianceDefs.kSIMPLEXCOUNT_ELEMENT);
                            AddTextInfo(color_newPageSizeCounts, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, simplexUnit);

                            if (colorSimplex >= 0)
                            {
                                simplexCount += colorSimplex;
                            }
                            bAdded = true;
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                        {
                        }

                        // The combined simplex element is written only when at least one of the
                        // mono or color queries succeeded.
                        if (bAdded)
                        {
                            AddTextInfo(combo_newPageSizeCounts,
                                        ApplianceDefs.kSIMPLEXCOUNT_ELEMENT,
                                        simplexCount.ToString());
                            AddTextInfo(combo_newPageSizeCounts, ApplianceDefs.kSIMPLEXUNIT_ELEMENT, simplexUnit);
                        }

                        // The duplex block sits inside the simplex condition, so duplex counts are
                        // only attempted when the mono simplex count, mono simplex unit and color
                        // simplex count OIDs are all present.
                        try
                        {
                            // Below condition are true for 'normal usages'
                            if (monoArray[i][KPaperDuplexCount] != null &&
                                monoArray[i][KPaperDuplexUnit] != null &&
                                colorArray[i][KPaperDuplexCount] != null) //All three should have values
                            {
                                // The last argument is an empty label, unlike the simplex unit
                                // query, which passes a name.
                                string duplexUnit = QueryFloatObject(monoArray[i][KPaperDuplexUnit],
                                                                              false, "");

                                // Some devices report the number of duplex prints (N), while others report
                                // the number of pages (2N).
                                if (impressionBasedDuplexCountsAreEnabled())
                                {
                                    // A unit that does not parse as a float throws
                                    // FormatException, which none of the surrounding catch blocks
                                    // handle, so it leaves the method and ends the loop over paper
                                    // sizes.
                                    float val = float.Parse(duplexUnit, CultureInfo.InvariantCulture);
                                    // Example: a unit of 1.5 becomes 3 when counts are impression
                                    // based, matching the halving of the counts in
                                    // queryPaperSizeCount.
                                    val *= 2; //scale up to page based
                                    duplexUnit = val.ToString(CultureInfo.InvariantCulture);
                                }

                                int duplexCount;
                                try
                                {
                                    // For duplex, queryPaperSizeCount has already halved the count
                                    // when impression-based counting is on, so 40 from the device
                                    // is recorded and summed as 20.
                                    simplexCount = queryPaperSizeCount(mono_newPageSizeCounts,
                                                                        monoArray[i][KPaperDuplexCount],
                                                                        ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
                                    AddTextInfo(mono_newPageSizeCounts, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);

                                    if (simplexCount >= 0)
                                    {
                                        duplexCount = simplexCount;
                                    }
                                    else
                                    {
                                        duplexCount = 0;
                                    }
                                    dupAdded = true;
                                }
                                catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                                {
                                    duplexCount = 0;
                                }

                                try
                                {
                                    // Color duplex is added to the mono duplex value under the
                                    // same rule as simplex: negative readings are recorded but not
                                    // summed.
                                    colorSimplex = queryPaperSizeCount(color_newPageSizeCounts,
                                                                        colorArray[i][KPaperDuplexCount],
                                                                        ApplianceDefs.kDUPLEXCOUNT_ELEMENT);
                                    AddTextInfo(color_newPageSizeCounts, ApplianceDefs.kDUPLEXUNIT_ELEMENT, duplexUnit);

                                    if (colorSimplex >= 0)
                                    {
                                        duplexCount += colorSimplex;
                                    }
                                    dupAdded = true;
                                }
                                catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                                {
                                }

                                // Combined duplex count and unit are written only if a mono or
                                // color duplex query succeeded.
                                if (dupAdded)
                                {
                                    AddTextInfo(combo_newPageSizeCounts,
                                                ApplianceDefs.kDUPLEXCOUNT_ELEMENT,
                                                duplexCount.ToString(CultureInfo.InvariantCulture));
                                    AddTextInfo(combo_newPageSizeCounts, ApplianceDefs.kDUPLEXUNIT_ELEMENT,
                                                duplexUnit);
                                }
                            }
                        }
                        catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                        {
                        }
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                {
                }

                // Non-short-circuit OR of two booleans; the result is the same as with ||.
                if (bAdded | dupAdded)
                {
                    // Report the combo counter if either simplex or duplex is reported.
                    root.addElement(combo_newPageSizeCounts);
                    // Mono and color elements are attached whenever the combined one is, even if
                    // one of them holds no count.
                    root.addElement(mono_newPageSizeCounts);
                    root.addElement(color_newPageSizeCounts);

                }
            }
        }

        /// <summary>
        /// Reads an integer counter, halves duplex counts when the device counts impressions,
        /// writes the value as a child of pageCounts under countType and returns it. Integer
        /// division truncates, so 41 becomes 20.
        /// </summary>
        protected int queryPaperSizeCount(TrackedInfo pageCounts, string oidToQuery, string countType)
        {
            // The false argument is passed through as the retry flag for unsupported OIDs, the
            // same flag queryTotalPaperSizeCount exposes.
            int count = int.Parse(QueryIntegerObject(oidToQuery, false, oidToQuery), CultureInfo.InvariantCulture);

            // impressionBasedDuplexCountsAreEnabled queries the device on each call, so each
            // duplex count costs one extra query.
            if (countType.Equals(ApplianceDefs.kDUPLEXCOUNT_ELEMENT) && impressionBasedDuplexCountsAreEnabled())
            {
                count = count / 2;
            }

            AddTextInfo(pageCounts, countType, count.ToString());
            return count;
        }

        /// <summary>
        /// Reads a total as a float and clamps negative values to 0, which makes callers treat
        /// negative status codes the same as no usage.
        /// </summary>
        protected float queryTotalPaperSizeCount(string oidTotalCount, bool retryUnsupportedOid)
        {
            float totalNum = float.Parse(QueryFloatObject(oidTotalCount,
                                                          retryUnsupportedOid, oidTotalCount),
                                                        CultureInfo.InvariantCulture);
            if (0 > totalNum)
            {
                totalNum = 0;
            }

            return totalNum;
        }

        /// <summary>
        /// Returns true only when the capability OID reads exactly "2"; any other value or an
        /// unsupported OID gives false, while other query exceptions propagate to the caller.
        /// </summary>
        protected bool impressionBasedDuplexCountsAreEnabled()
        {
            bool retresult = false;

            try
            {
                if (QueryIntegerObject(SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED,
                    false, SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED)
                    .Equals("2"))
                {
                    retresult = true;
                }
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=impressionBasedDuplexCountsAreEnabled, address=" + Address?.HostAddress + ", message=Unsupported OID, oid=" + SnmpDefs.kOID_IMPRESSION_BASED_DUPLEX_COUNT_SUPPORTED + " exception=" + e.Message);
            }

            return retresult;
        }

        protected internal override void DoEioInfoQueries()
        {
        }

        /// <summary>
        /// Reads a Counter32 value and stores the returned string unchanged as the total page
        /// count, tagged with the page count source attribute. Query exceptions are not caught
        /// here; the callers decide whether to swallow them.
        /// </summary>
        protected void querySharpPageCount(TrackedInfo newPageCountsElement, string oid)
        {
            string pageCounts = QueryCounter32Object(oid, oid);
            AddTextInfo(newPageCountsElement, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, pageCounts)
                .setAttribute(ApplianceDefs.kPAGECOUNTSOURCE_ATTRIBUTE,
                              ApplianceDefs.kATTR_PAGECOUNT);
        }
        /// <summary>
        /// Returns the model number whose name matches ModelName exactly after upper-casing both
        /// with the invariant culture, or "Unknown" when no row matches. Example: a model name of
        /// "hp color mfp s951dn" returns "F1J60A". The first matching row wins.
        /// </summary>
        public override string GetModelNumber()
        {
            string modelString = "Unknown";
            string deviceModelString = ModelName.ToUpperInvariant();

            foreach (string[] row in modelNameToNumberTable)
            {
                string modelNameShort = row[0].ToUpperInvariant();
                if (deviceModelString.Equals(modelNameShort))
                {
                    modelString = row[1];
                    break;
                }
            }

            return modelString;
        }

        /// <summary>
        /// Reads the description and level of the supply at unitIndex, maps the level to an alert,
        /// and adds a collection unit consumable to ConsumablesPile. Every exception is logged and
        /// swallowed, so on any failure no consumable is added.
        /// </summary>
        protected void getWasteConsumable(string unitIndex)
        {
            try
            {
                TrackedInfo wasteConsumableElement = CreateConsumable(ApplianceDefs.kATTR_COLLECTION_UNIT);
                string name =
                    QueryAsciiStringObject(
                        KOidSharpPrtMarkerSuppliesDescrip + unitIndex,
                        KOidSharpPrtMarkerSuppliesDescrip + unitIndex);

                // Chapter 3.3.10 DeviceUserInterface r5.7
                int intLevel = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + unitIndex,
                                                                KOidSharpPrtMarkerSuppliesLevel + unitIndex),
                                                                CultureInfo.InvariantCulture);
                string levelOk;
                // Codes: 0 maps to out, -1 to out, -3 to low, 100 to OK; any other value,
                // including levels between 1 and 99, maps to unknown.
                switch (intLevel)
                {
                    case 0: // Almost Full
                        levelOk = SnmpDefs.kALERT_OUT;
                        break;
                    case -1: // Cannot Detect
                        levelOk = SnmpDefs.kALERT_OUT; // Until Cannot detect defined
                        break;
                    case -3: // Almost Empty
                        levelOk = SnmpDefs.kALERT_LOW;
                        break;
                    case 100: // Ok
                        levelOk = SnmpDefs.kALERT_OK;
                        break;
                    default:
                        levelOk = SnmpDefs.kALERT_UNKNOWN;
                        break;
                }

                AddTextInfo(wasteConsumableElement, ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, name);
                AddTextInfo(wasteConsumableElement, ApplianceDefs.kMAINTENANCE_KIT_ELEMENT, levelOk);
                // Added last, after both text elements, so a failed query never leaves a
                // half-filled consumable in the pile.
                ConsumablesPile.addElement(wasteConsumableElement);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=getWasteConsumable, address=" + Address?.HostAddress + ", message=Waste kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + ", exception=" + e.Message);
            }
            catch (EapMpsBillingDeviceQueryException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=getWasteConsumable, address=" + Address?.HostAddress + ", message=Waste kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + ", exception=" + e.Message);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=getWasteConsumable, address=" + Address?.HostAddress + ", message=Waste kit not found, oid=" + KOidSharpPrtMarkerSuppliesDescrip + unitIndex + ", exception=" + e.Message);
            }
        }

        /// <summary>
        /// Loads the device rows into HrDeviceMap, one entry per description. It must run before
        /// getDynamicOid or getDeviceIndex, which read the map. The loop stops at the first row
        /// that fails for any reason, so a gap in the table ends loading early.
        /// </summary>
        protected void loadHrDeviceTable()
        {
            int index = 0;

            // loop through and load all available device types
            for (int i = 0; i < KMaxDeviceTableSize; i++)
            {
                try
                {
                    // Rows are numbered from 1, hence i + 1.
                    string description = QueryAsciiStringObject(KOidSharpHrDeviceDescr + "." + (i + 1),
                                                                KOidSharpHrDeviceDescr + "." + (i + 1));
                    int deviceIndex = int.Parse(
                        QueryCounter32Object(KOidSharpHrDeviceIndex + "." + (i + 1),
                                             KOidSharpHrDeviceIndex + "." + (i + 1)),
                        CultureInfo.InvariantCulture);

                    // Dictionary.Add throws ArgumentException on a description already present;
                    // the generic catch then ends the loop. The map is never cleared, so a second
                    // call on the same instance stops at the first row and keeps the earlier
                    // entries.
                    HrDeviceMap.Add(description, deviceIndex);
                    EapLog.EapMpsBillingLog.Debug(
                        $"src={nameof(SharpTemplate)}, method=loadHrDeviceTable, address={Address?.HostAddress}, message=Description {deviceIndex}");
                    // Counts only rows actually added, for the summary log line after the loop.
                    index++;
                }
                catch (EapMpsBillingDeviceQueryGeneralException e)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=loadHrDeviceTable, address=" + Address?.HostAddress + ", message=EapMpsBillingDeviceQueryGeneralException encountered, exception=" + e.Message);
                    break;
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=loadHrDeviceTable, address=" + Address?.HostAddress + ", message=Unsupported OID, exception=" + e.Message);
                    break;
                }
                catch (Exception e)
                {
                    EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=loadHrDeviceTable, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
                    break;
                }
            }

            EapLog.EapMpsBillingLog.Debug(
                $"src={nameof(SharpTemplate)}, method=loadHrDeviceTable, address={Address?.HostAddress}, messageHrDeviceTable loaded with {index} entries");
        }

        /// <summary>
        /// Builds the counter OID as base, device index, counter class and counter type joined by
        /// dots. Example: description mapped to 3, class 4 and type 60 give the base followed by
        /// ".3.4.60".
        /// </summary>
        protected string getDynamicOid(string deviceIndexDescr, int counterClassIndex, int counterTypeIndex)
        {
            return KOidSharpPageCounterBase + "." + getDeviceIndex(deviceIndexDescr) + "." + counterClassIndex +
                   "." + counterTypeIndex;
        }

        /// <summary>
        /// Indexer lookup: a description missing from HrDeviceMap, including when the table was
        /// never loaded, throws KeyNotFoundException.
        /// </summary>
        protected int getDeviceIndex(string description) =>
            HrDeviceMap[description];
        /// <summary>
        /// Adds the total digital send count from the network scanner row; any exception, including
        /// a missing map entry, is logged and no element is added.
        /// </summary>
        protected void querySharpDigitalSendTotal(Pile root)
        {
            try
            {
                // get the document total, 50 is the counter type index, KCounterTypeDocument is the counter class index
                string oid = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 50);

                TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_DIGITAL_SEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(newPageCounts, oid);
                root.addElement(newPageCounts);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpDigitalSendTotal, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
            }
        }

        /// <summary>
        /// Reads fax receive (type 61) and fax send (type 51) totals in separate try blocks, so a
        /// failure on one does not prevent the other.
        /// </summary>
        protected void querySharpFaxTotal(Pile root)
        {
            try
            {
                //get receive total, FACSIMILE EXPANSION KIT is the device index, KCounterTypeDocument is the counter type index
                string oid = getDynamicOid(KDeviceDescrFax, KCounterTypeDocument, 61);

                TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_FAXREC, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(newPageCounts, oid);
                root.addElement(newPageCounts);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpFaxTotal, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
            }

            try
            {
                // get send total, FACSIMILE EXPANSION KIT is the device index, KCounterTypeDocument is the counter type index
                string oid = getDynamicOid(KDeviceDescrFax, KCounterTypeDocument, 51);

                TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_FAXSEND, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(newPageCounts, oid);
                root.addElement(newPageCounts);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpFaxTotal, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
            }
        }

        /// <summary>
        /// The first two counters are guarded by catch-all blocks; the third catches only an
        /// unsupported OID, so any other failure building or querying it propagates to the caller.
        /// </summary>
        protected void querySharpScanTotal(Pile root)
        {
            try
            {
                // get IPM (image) scanned total, NETWORK SCANNER is the device index, KCounterTypeDocument is the counter type index
                string oid = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 51);

                TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(newPageCounts, oid);
                root.addElement(newPageCounts);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpScanTotal, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
            }

            try
            {
                // get IPM (image) scanned total, NETWORK SCANNER is the device index, KCounterTypeDocument is the counter type index
                string oid = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 53);

                TrackedInfo newPageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(newPageCounts, oid);
                root.addElement(newPageCounts);
            }
            catch (Exception e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpScanTotal, address=" + Address?.HostAddress + ", message=Unexpected exception encountered, exception=" + e.Message);
            }

            string counter;
            try
            {
                // get network scanned total, NETWORK SCANNER is the device index, KCounterTypeDocument is the counter type index
                string oid = getDynamicOid(KDeviceDescrNetworkScanner, KCounterTypeDocument, 501);
                counter =  QueryIntegerObject(oid, oid);
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException e)
            {
                EapLog.EapMpsBillingLog.Verbose("src=SharpTemplate, method=querySharpScanTotal, address=" + Address?.HostAddress + ", message=Unsupported OID, exception=" + e.Message);
                // Returning here skips only the combined scan total; the mono and color entries
                // added above stay in root.
                return;
            }

            TrackedInfo totalPageCounts = CreatePageCounts(ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
            // The integer reply string is stored unchanged as the total for all scans.
            AddTextInfo(totalPageCounts,ApplianceDefs.kTOTALPAGECOUNT_ELEMENT,counter);
            root.addElement(totalPageCounts);
        }
    }
}
