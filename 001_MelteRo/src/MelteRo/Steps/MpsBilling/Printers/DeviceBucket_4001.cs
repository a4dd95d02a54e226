/*
 * Reads billing data from a device through the SharpTemplate base and fills three piles: page
 * counts, toner levels and consumables. Each Do…Queries method checks its own queried flag and
 * builds a new Pile. It assigns the pile to the matching property, fills it through base-class
 * query helpers, and sets the flag only at the end, so later calls return without querying again.
 * Supply OIDs are formed by appending a numeric supply index to a base supplies OID. Paper-size
 * tables built once in the constructor feed the paper-size summing step of the page-count query.
 */
using MelteRo.Steps.MpsBilling.Printers.Common;
using BillingCore = MelteRo.Steps.MpsBilling.Core;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using MelteRo.Steps.MpsBilling.Protocols;
using System;
using System.Globalization;

namespace MelteRo.Steps.MpsBilling.Printers
{

    ///<summary>
    ///If we can pick up the sharp counters, 
    ///the device must somehow be supported here
    ///no doubt
    /// </summary>
    public class DeviceBucket_4001 : SharpTemplate
    {
        /// <summary>
        /// Paper-size tables built once by the constructor from one attribute list and passed
        /// together to querySumMonoColorPaperSizeCounts; being readonly, every page-count query of
        /// an instance uses the same tables.
        /// </summary>
        private readonly string[][] comboPaperSizes;
        private readonly string[][] monoPaperSizes;
        private readonly string[][] colorPaperSizes;
        /// <summary>
        /// Supply index suffixes, each concatenated directly after a base supplies OID (level, max
        /// capacity or description). For example, the black toner level OID is
        /// KOidSharpPrtMarkerSuppliesLevel followed by "4", so changing a value here moves every
        /// query for that supply.
        /// </summary>
        private const string KOidSharpCyanToner = "1";
        private const string KOidSharpMagentaToner = "2";
        private const string KOidSharpYellowToner = "3";
        private const string KOidSharpBlackToner = "4";
        private const string KOidSharpWasteTonerUnit = "5";
        private const string KOidSharpCyanDrum = "6";
        private const string KOidSharpMagentaDrum = "7";
        private const string KOidSharpYellowDrum = "8";
        private const string KOidSharpBlackDrum = "9";
        private const string KOidSharpCyanDeveloper = "10";
        private const string KOidSharpMagentaDeveloper = "11";
        private const string KOidSharpYellowDeveloper = "12";
        private const string KOidSharpBlackDeveloper = "13";
        /// <summary>
        /// Passes credentials and address to the base, then builds the three paper-size tables by
        /// pairing one attribute list with the base's combined, mono and color paper-size OID
        /// lists.
        /// </summary>
        public DeviceBucket_4001(NetLibDeviceCredentials credentials, DeviceAddress address) : base(credentials, address)
        {
            // The same attribute list and order feed all three tables, so inserting or removing an
            // entry changes each of them.
            var totalPaperSizeArray = new[]{
               ApplianceDefs.kATTR_EXEC_1,
			   ApplianceDefs.kATTR_LETTER_2,
               ApplianceDefs.kATTR_LEGAL_3,
			   ApplianceDefs.kATTR_85X13_10,
               ApplianceDefs.kATTR_11X17_11,
			   ApplianceDefs.kATTR_55X85_15,
               ApplianceDefs.kATTR_16K_17,
			   ApplianceDefs.kATTR_JEXEC_18,
               ApplianceDefs.kATTR_8K_19,
			   ApplianceDefs.kATTR_A6_24,
               ApplianceDefs.kATTR_A5_25,
			   ApplianceDefs.kATTR_A4_26,
               ApplianceDefs.kATTR_A3_27,
			   ApplianceDefs.kATTR_ISORA3_39,
               ApplianceDefs.kATTR_JISB6_44,
			   ApplianceDefs.kATTR_JISB5_45,
               ApplianceDefs.kATTR_JISB4_46,
			   ApplianceDefs.kATTR_JPOSTD_72,
               ApplianceDefs.kATTR_MONARCH_80,
			   ApplianceDefs.kATTR_COM10_81,
               ApplianceDefs.kATTR_INTDL_90,
			   ApplianceDefs.kATTR_INTC5_91,
               ApplianceDefs.kATTR_INTB5_100,
			   ApplianceDefs.kATTR_CUSTOM_101,
               ApplianceDefs.kATTR_TABLOID_EXTRA_120,
			   ApplianceDefs.kATTR_LETTER_R_258,
               ApplianceDefs.kATTR_A4_R_282,
			   ApplianceDefs.kATTR_UNKNOWN_32767
            };

            // The last argument is 2 for the combined table and 6 for the mono and color tables;
            // how it is used is decided inside BuildPaperSizeArray.
            comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(totalPaperSizeArray, CombinedTotalPaperSizeOids, 2);
            monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(totalPaperSizeArray, MonoPaperSizeOids, 6);
            colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(totalPaperSizeArray, ColorPaperSizeOids, 6);
        }

        ///<summary>
        ///Sharp does not state the color, but in actual fact
        ///all A3 are mono whilst everything is full color
        ///   memo:this is partially shown in the dcon_mp_device_psize_usage_conf table
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // make sure we load up the 'hrDeviceTable
            // index once and once only
            loadHrDeviceTable();

            // The flag is set only after every step below returns, so an exception from any step
            // leaves it false and a later call starts again with a new pile.
            if (!PageCountsQueried)
            {
                // The pile is assigned to PageCountsPile before it is filled, so if a later step
                // throws, the property already refers to the partly filled pile.
                Pile thePile = new Pile();
                PageCountsPile = thePile;


                //the OID  outs mfp board
                String strOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", KCounterTypeDocument, 60);
                // Overall print total, read from the counter OID that getDynamicOid returns for
                // index 60; this entry also carries the duplex total.
                TrackedInfo pageEnt = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The duplex OID is the base page counter OID with ".1.4.75" appended, and the
                // same string is passed as both arguments to QueryIntegerObject.
                String duplex = SharpTemplate.KOidSharpPageCounterBase + ".1.4.75";
                AddTextInfo(pageEnt, Core.kTOTALDUPLEXCOUNT_ELEMENT, QueryIntegerObject(duplex, duplex));
                querySharpPageCount(pageEnt, strOid);
                thePile.addElement(pageEnt);
				
				// pagecount for total black(all sizes)
                strOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", KCounterTypeDocument, 61);
                // Monochrome total from dynamic counter 61; the color total below uses 63, so
                // index 62 is not read in this method.
                pageEnt = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(pageEnt, strOid);
                thePile.addElement(pageEnt);

                // pagecount for total color (all sizes)
                strOid = getDynamicOid("MULTI-FUNCTIONAL DEVICE", KCounterTypeDocument, 63);
                pageEnt = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                querySharpPageCount(pageEnt, strOid);
                thePile.addElement(pageEnt);

                // These helpers append further entries to the same pile, in this order, after the
                // three totals; the last step sums per-size counts using the combined, mono and
                // color tables from the constructor.
                querySharpBlackPageCounts(thePile);
                querySharpColorPageCounts(thePile);
                querySharpCopyTotal(thePile);
                querySharpDigitalSendTotal(thePile);
                querySharpFaxTotal(thePile);
                querySharpScanTotal(thePile);
                querySumMonoColorPaperSizeCounts(thePile, comboPaperSizes, monoPaperSizes, colorPaperSizes);

                // done with page counts
                PageCountsQueried = true;
            }

        }

        /// <summary>
        /// Builds one toner entry per color and fills each with a level reading, taken from the
        /// level and max-capacity OIDs, and a cartridge model number, taken from the description
        /// OID. Each query sits in its own try, so a missing level or model for one toner is logged
        /// and the other queries still run. That case is signalled by
        /// EapMpsBillingNoDataAddedException.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once rule as the page counts: the flag is set last.
            if (!TonerInfosQueried)
            {
                // K cartridge
                var pile = new Pile();
                // TonerInfoPile gets the empty pile first and entries are added only at the end.
                // Any exception type other than the one caught here leaves the property on an
                // empty pile with the flag still false.
                TonerInfoPile = pile;
                TrackedInfo ink = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // The flag is set to true at the start of the try, before any query, so it is true
                // when entries are added whether or not the queries returned data; cyan, magenta
                // and yellow follow the same pattern.
                bool blacktaken = false;
                try
                {
                    blacktaken = true;
                    try
                    {
                        // Both the level OID and the max-capacity OID end with the black toner
                        // index "4".
                        queryToner_Ink_Levels(ink, KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner, KOidSharpPrtMarkerSuppliesMaxCapacity + KOidSharpBlackToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black Toner Level not found, oid=" +
                       KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner);
                    }
                    try
                    {
                        // The model goes under kCARTRIDGE_MODEL_NUMBER_ELEMENT; the description
                        // OID is passed as both the OID and the second argument.
                        QueryConsumableModelNumber(ink, KOidSharpPrtMarkerSuppliesDescrip + KOidSharpBlackToner, Core.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        KOidSharpPrtMarkerSuppliesDescrip + KOidSharpBlackToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black Toner Level not found, oid=" +
                                      KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner);
                    }
                }
                catch (BillingCore.EapMpsBillingNoDataAddedException)
                {
                    // Both inner blocks catch this exception type themselves, so this handler only
                    // sees it if it arises outside them.
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Black Toner Level not found, oid=" +
                                     KOidSharpPrtMarkerSuppliesLevel + KOidSharpBlackToner);
                }

                // Cyan repeats the black pattern with index "1"; magenta below uses "2" and yellow
                // "3".
                var cyantaken = false;
                try
                {
                    cyantaken = true;
                    try
                    {
                        queryToner_Ink_Levels(cyan, KOidSharpPrtMarkerSuppliesLevel + KOidSharpCyanToner, KOidSharpPrtMarkerSuppliesMaxCapacity + KOidSharpCyanToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Cyan Toner Level not found, oid=" +
                       KOidSharpPrtMarkerSuppliesLevel + KOidSharpCyanToner);
                    }
                    try
                    {
                        QueryConsumableModelNumber(cyan, KOidSharpPrtMarkerSuppliesDescrip + KOidSharpCyanToner, Core.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                     KOidSharpPrtMarkerSuppliesDescrip + KOidSharpCyanToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Cyan Toner Level not found, oid=" +
                      KOidSharpPrtMarkerSuppliesLevel + KOidSharpCyanToner);
                    }
                }
                catch (BillingCore.EapMpsBillingNoDataAddedException)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Cyan Toner Level not found, oid=" +
                       KOidSharpPrtMarkerSuppliesLevel + KOidSharpCyanToner);
                }

                var magentaTaken = false;
                try
                {
                    magentaTaken = true;
                    try
                    {
                        queryToner_Ink_Levels(magenta, KOidSharpPrtMarkerSuppliesLevel + KOidSharpMagentaToner, KOidSharpPrtMarkerSuppliesMaxCapacity + KOidSharpMagentaToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Magenta Toner Level not found, oid=" +
                        KOidSharpPrtMarkerSuppliesLevel + KOidSharpMagentaToner);
                    }
                    try
                    {
                        QueryConsumableModelNumber(magenta, KOidSharpPrtMarkerSuppliesDescrip + KOidSharpMagentaToner, Core.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
          KOidSharpPrtMarkerSuppliesDescrip + KOidSharpMagentaToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Magenta Toner Level not found, oid=" +
                        KOidSharpPrtMarkerSuppliesLevel + KOidSharpMagentaToner);
                    }
                }
                catch (BillingCore.EapMpsBillingNoDataAddedException)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Magenta Toner Level not found, oid=" +
                        KOidSharpPrtMarkerSuppliesLevel + KOidSharpMagentaToner);
                }

                var yellowTaken = false;
                try
                {
                    yellowTaken = true;
                    try
                    {
                        queryToner_Ink_Levels(yellow, KOidSharpPrtMarkerSuppliesLevel + KOidSharpYellowToner, KOidSharpPrtMarkerSuppliesMaxCapacity + KOidSharpYellowToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Yellow Toner Level not found, oid=" +
              KOidSharpPrtMarkerSuppliesLevel + KOidSharpYellowToner);
                    }
                    try
                    {
                        QueryConsumableModelNumber(yellow, KOidSharpPrtMarkerSuppliesDescrip + KOidSharpYellowToner, Core.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                     KOidSharpPrtMarkerSuppliesDescrip + KOidSharpYellowToner);
                    }
                    catch (BillingCore.EapMpsBillingNoDataAddedException)
                    {
                        EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Yellow Toner Level not found, oid=" +
                     KOidSharpPrtMarkerSuppliesLevel + KOidSharpYellowToner);
                    }
                }
                catch (BillingCore.EapMpsBillingNoDataAddedException)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Yellow Toner Level not found, oid=" +
                KOidSharpPrtMarkerSuppliesLevel + KOidSharpYellowToner);
                }

                // Entries are added in the order black, cyan, magenta, yellow, each guarded by its
                // flag.
                if (blacktaken)
                {
                    pile.addElement(ink);
                }
                if (cyantaken)
                {
                    pile.addElement(cyan);
                }
                if (magentaTaken)
                {
                    pile.addElement(magenta);
                }
                if (yellowTaken)
                {
                    pile.addElement(yellow);
                }

                // Set only after all four entries have been added.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Fills ConsumablesPile with drum entries, then developer entries, then the waste toner
        /// unit, under the same run-once flag.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                Pile pile = new Pile();
                // The helpers add to the ConsumablesPile property, not to a local, so this
                // assignment must happen before they are called; otherwise their entries would go
                // to whatever pile the property held before.
                ConsumablesPile = pile;
                // drum kit (ue)
                GetDrumConsumables();
                // Developer entries follow the drum entries; the waste unit is read with index
                // "5".
                GetDeveloperConsumables();
                // waste
                getWasteConsumable(KOidSharpWasteTonerUnit);

                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// For each developer supply, creates a consumable and reads its model from the description
        /// OID and its remaining life from the level OID. It maps the level to a status string and
        /// appends the entry to ConsumablesPile. Each supply is handled in its own try, so a failed
        /// supply is logged and skipped while the others continue.
        /// </summary>
        private void GetDeveloperConsumables()
        {
            // Black, cyan, yellow, magenta: this order sets the order of the developer entries in
            // the pile.
            var oids = new[]
            {
                KOidSharpBlackDeveloper,
                KOidSharpCyanDeveloper,
                KOidSharpYellowDeveloper,
                KOidSharpMagentaDeveloper
            };

            foreach (var oid in oids)
            {
                try
                {
                    var attribute = "";
                    // Each value in the array above has a case here, so the attribute is always
                    // set to a developer attribute before CreateConsumable runs.
                    switch (oid)
                    {
                        case KOidSharpBlackDeveloper:
                            attribute = ApplianceDefs.kATTR_BLACK_DEVELOPER;
                            break;
                        case KOidSharpCyanDeveloper:
                            attribute = ApplianceDefs.kATTR_CYAN_DEVELOPER;
                            break;
                        case KOidSharpMagentaDeveloper:
                            attribute = ApplianceDefs.kATTR_MAGENTA_DEVELOPER;
                            break;
                        case KOidSharpYellowDeveloper:
                            attribute = ApplianceDefs.kATTR_YELLOW_DEVELOPER;
                            break;
                    }

                    var consumable = CreateConsumable(attribute);

                    // The model is queried first, then the level; if either query throws, this
                    // method does not add the consumable created above to the pile.
                    var model = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + oid,
                        KOidSharpPrtMarkerSuppliesDescrip + oid);
                    // The integer reading arrives as a string and is parsed with the invariant
                    // culture; text that does not parse raises FormatException, which the last
                    // catch logs, skipping this supply.
                    var lifeRemaining = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + oid,
                        KOidSharpPrtMarkerSuppliesLevel + oid), CultureInfo.InvariantCulture);

                    var status = String.Empty;

                    // Example mapping: a level of 42 gives status "42", -3 gives kALERT_LOW, -1
                    // gives kALERT_FAILURE, and any other negative such as -2 gives
                    // kALERT_UNKNOWN.
                    if (lifeRemaining >= 0)
                    {
                        status = lifeRemaining.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (lifeRemaining == -3)
                    {
                        status = SnmpDefs.kALERT_LOW;
                    }
                    else if (lifeRemaining == -1)
                    {
                        status = SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        status = SnmpDefs.kALERT_UNKNOWN;
                    }

                    AddTextInfo(consumable, Core.kCONSUMABLE_MODEL_NUMBER_ELEMENT, model);
                    // The status is stored in the maintenance-kit element and the model in the
                    // consumable model number element.
                    AddTextInfo(consumable, Core.kMAINTENANCE_KIT_ELEMENT, status);

                    // Only reached when both queries and the parse succeed.
                    ConsumablesPile.addElement(consumable);

                }
                catch (BillingCore.EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    // Every catch logs at verbose level with the supply's description OID and
                    // moves on to the next supply; none rethrows.
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, exception=" + ex.Message +
                    ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
                catch (BillingCore.EapMpsBillingDeviceQueryException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, exception=" + ex.Message +
              ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
                catch (System.Exception ex)
                {
                    // The last catch takes any other exception, including parse failures from
                    // int.Parse.
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Developer kit not found, exception=" + ex.Message +
              ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
            }
        }

        /// <summary>
        /// Same flow as GetDeveloperConsumables, but for drum units with indices 9, 6, 8 and 7
        /// mapped to drum attributes. The status mapping is written out in both methods, so a
        /// change to one does not reach the other.
        /// </summary>
        private void GetDrumConsumables()
        {
            // Black, cyan, yellow, magenta: this order sets the order of the drum entries, which
            // come before the developer entries in the pile.
            var oids = new[]
          {
                KOidSharpBlackDrum,
                KOidSharpCyanDrum,
                KOidSharpYellowDrum,
                KOidSharpMagentaDrum
            };

            foreach (var oid in oids)
            {
                try
                {
                    var attribute = "";
                    // Every drum index in the array has a case, so the attribute is always a drum
                    // attribute.
                    switch (oid)
                    {
                        case KOidSharpBlackDrum:
                            attribute = ApplianceDefs.kATTR_BLACK_DRUM;
                            break;
                        case KOidSharpCyanDrum:
                            attribute = ApplianceDefs.kATTR_CYAN_DRUM;
                            break;
                        case KOidSharpMagentaDrum:
                            attribute = ApplianceDefs.kATTR_MAGENTA_DRUM;
                            break;
                        case KOidSharpYellowDrum:
                            attribute = ApplianceDefs.kATTR_YELLOW_DRUM;
                            break;
                    }

                    var consumable = CreateConsumable(attribute);

                    var model = QueryAsciiStringObject(KOidSharpPrtMarkerSuppliesDescrip + oid,
                        KOidSharpPrtMarkerSuppliesDescrip + oid);
                    // Same parsing rule as for developers: unparsable text raises FormatException
                    // and this drum is skipped after logging.
                    var lifeRemaining = int.Parse(QueryIntegerObject(KOidSharpPrtMarkerSuppliesLevel + oid,
                        KOidSharpPrtMarkerSuppliesLevel + oid), CultureInfo.InvariantCulture);

                    var status = String.Empty;

                    // Same mapping: 0 gives "0", -3 gives kALERT_LOW, -1 gives kALERT_FAILURE, and
                    // -5 gives kALERT_UNKNOWN.
                    if (lifeRemaining >= 0)
                    {
                        status = lifeRemaining.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (lifeRemaining == -3)
                    {
                        status = SnmpDefs.kALERT_LOW;
                    }
                    else if (lifeRemaining == -1)
                    {
                        status = SnmpDefs.kALERT_FAILURE;
                    }
                    else
                    {
                        status = SnmpDefs.kALERT_UNKNOWN;
                    }

                    AddTextInfo(consumable, Core.kCONSUMABLE_MODEL_NUMBER_ELEMENT, model);
                    AddTextInfo(consumable, Core.kMAINTENANCE_KIT_ELEMENT, status);

                    // Added only when the model query, the level query and the parse all
                    // succeeded.
                    ConsumablesPile.addElement(consumable);

                }
                catch (BillingCore.EapMpsBillingDeviceQueryUnsupportedOidException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, exception=" + ex.Message +
                    ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
                catch (BillingCore.EapMpsBillingDeviceQueryException ex)
                {
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, exception=" + ex.Message +
                        ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
                catch (System.Exception ex)
                {
                    // Catches anything not handled above, so one failing drum never stops the loop
                    // or the developer and waste queries that DoConsumableQueries runs next.
                    EapMpsBillingLog.Verbose("src=DeviceBucket_4001, method=DoTonerInfoQueries, address=" + DeviceAddress?.HostAddress + ", message=Drum kit not found, exception=" + ex.Message +
                        ", oid=" + KOidSharpPrtMarkerSuppliesDescrip + oid);
                }
            }
        }
    }
}
