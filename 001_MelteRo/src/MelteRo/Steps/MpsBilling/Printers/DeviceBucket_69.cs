/*
 * Reads billing, supply and expansion-card data from one networked printing device over SNMP and
 * stores the results as TrackedInfo entries in separate piles. Four query methods (page counts,
 * toner, consumables, EIO) each check a "queried" flag before running, so calling one again reuses
 * the pile built on the first successful pass. The constructor fills three static paper-size
 * tables that every instance shares, and both the page-count query and the OID list builder read
 * those tables. Almost every SNMP read is wrapped in its own try/catch, so one missing value drops
 * only that piece of data and the remaining reads still run. PopulateListWithSnmpGetOids gathers
 * every OID these methods read into OidsListToQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using Version = MelteRo.Steps.MpsBilling.Printers.Common.ApplianceDefs;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Device-specific subclass of SolvoZo that overrides the four Do*Queries hooks and fills the
    /// piles and flags the base class exposes (PageCountsPile, TonerInfoPile, ConsumablesPile,
    /// EioInfoPile and their matching booleans).
    /// </summary>
    public class DeviceBucket_69 : SolvoZo
    {
        /// <summary>
        /// The three paper-size tables are static, so every instance reads the same arrays once
        /// they are built. Each is produced by DeviceTemplate.BuildPaperSizeArray from one shared
        /// list of paper attributes, paired with a different OID set.
        /// </summary>
        private static string[][] _comboPaperSizes;
        private static string[][] _monoPaperSizes;
        private static string[][] _colorPaperSizes;
        /// <summary>
        /// OIDs this class passes directly to the query helpers. They are grouped as the two charge
        /// totals, then five entries for each of the four colour cartridges (level, max level,
        /// manufacture date, supplies description at index 1 to 4, serial number), then consumable
        /// states 1.0 to 4.0 and 13.0 to 15.0, then four entries for each of supply indices 5 to
        /// 12. The indices here must stay in step with the literal suffixes used in
        /// DoTonerInfoQueries and DoConsumableQueries. PopulateListWithSnmpGetOids turns each entry
        /// into an SnmpGet tuple.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,

            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",

            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "15.0",

            // MK Black
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",

            // MK Cyan
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",

            // MK Magenta
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",

            // MK Yellow
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",

            // MK Transfer
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",

            // MK Fuser
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",

            // MK Roller
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0",

            // MK Doc KIT
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "12",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "12",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "12",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0"
        };

        /// <summary>
        /// Passes credentials and address to the base class, then makes sure the static paper-size
        /// tables exist before any query method or the OID list builder reads them.
        /// </summary>
        public DeviceBucket_69(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // This call has to run before DoPageCountQueries. That method hands _comboPaperSizes,
            // _monoPaperSizes and _colorPaperSizes straight to querySumMonoColorPaperSizeCounts,
            // and PopulateListWithSnmpGetOids passes them to RetrieveOids as well.
            createPaperSizeArray();
        }

        /// <summary>
        /// Builds the three static tables only while _monoPaperSizes is still null. Constructions
        /// after the tables are set skip the rebuild.
        /// </summary>
        private void createPaperSizeArray()
        {
            // The lock wraps both the null test and the assignment of all three tables, so each
            // pass through this block completes the check and the fill together.
            lock (this)
            {
                // Only _monoPaperSizes is tested, even though all three fields are written below.
                // The three are assigned in sequence inside the same block, so the combo and
                // colour tables are assigned before _monoPaperSizes becomes non-null.
                if (_monoPaperSizes == null)
                {
                    // Paper attributes this device reports counts for. All three tables are built
                    // from this same list, so adding or removing a size here changes combined,
                    // mono and colour counting together.
                    var paperSizesArray = new[]
                    {
                        Version.kATTR_EXEC_1,
                        Version.kATTR_LETTER_2,
                        Version.kATTR_LEGAL_3,
                        Version.kATTR_85X13_10,
                        Version.kATTR_11X17_11,
                        Version.kATTR_55X85_15,
                        Version.kATTR_A6_24,
                        Version.kATTR_A5_25,
                        Version.kATTR_A4_26,
                        Version.kATTR_A3_27,
                        Version.kATTR_8K_270X390_33,
                        Version.kATTR_16K_195X270_34,
                        Version.kATTR_ISO_SRA3_38,
                        Version.kATTR_ISORA3_39,
                        Version.kATTR_JISB6_44,
                        Version.kATTR_JISB5_45,
                        Version.kATTR_JISB4_46,
                        Version.kATTR_JPOSTD_72,
                        Version.kATTR_4X6_74,
                        Version.kATTR_5X8_75,
                        Version.kATTR_MONARCH_80,
                        Version.kATTR_COM10_81,
                        Version.kATTR_INTDL_90,
                        Version.kATTR_INTC5_91,
                        Version.kATTR_INTC6_92,
                        Version.kATTR_INTB5_100,
                        Version.kATTR_CUSTOM_101,
                        Version.kATTR_ENV9_102,
                        Version.kATTR_TABLOID_EXTRA_120,
                        Version.kATTR_LETTER_R_258,
                        Version.kATTR_A4_R_282,
                        Version.kATTR_UNKNOWN_32767
                    };

                    // The combined table is built with 2 as the third argument, while the mono and
                    // colour tables below use 6. Each table pairs the same paper list with its own
                    // OID set.
                    _comboPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizesArray, CombinedTotalPaperSizeOids, 2);
                    _monoPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizesArray, MonoPaperSizeOids, 6);
                    _colorPaperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizesArray, ColorPaperSizeOids, 6);
                }
            }
        }

        /// <summary>
        /// Fills PageCountsPile in a fixed order: a mono total, a colour total, an all-colours
        /// total, then paper-size counts and the copy, scan, digital-send and fax counters.
        /// </summary>
        protected internal override void DoPageCountQueries()

        {
            // The flag is set only after the last query returns. If an exception escapes partway
            // through, the next call starts again with a fresh pile.
            if (!PageCountsQueried)
            {
                // A new Pile replaces any earlier one, so entries from an earlier, interrupted
                // attempt are not kept.
                PageCountsPile = new Pile();

                // The mono entry gets its charge total from the mono charge OID. It also gets the
                // value returned by queryMonoDimplexPageCounts, which is kept for the combined
                // total below.
                TrackedInfo monoTI = CreatePageCounts(Version.kATTR_PRINT, Version.kATTR_MONOCHROME, Version.kATTR_TOTAL);
                queryDiskTotalPageCount(monoTI, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    nameof(SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE));
                // The returned int is reused at the combination step below. When it is -1, the
                // combined total gets no summed counts.
                int monoValue = queryMonoDimplexPageCounts(monoTI);
                PageCountsPile.addElement(monoTI);

                // The colour entry follows the same steps as the mono one, using the colour charge
                // OID and queryColorDimplexPageCounts.
                TrackedInfo colorTI = CreatePageCounts(Version.kATTR_PRINT, Version.kATTR_COLOR, Version.kATTR_TOTAL);
                queryDiskTotalPageCount(colorTI, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    nameof(SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE));
                int colorValue = queryColorDimplexPageCounts(colorTI);
                PageCountsPile.addElement(colorTI);

                // The all-colours entry is queried through the overload that takes no OID. Its
                // extra counts come only from the mono and colour results.
                TrackedInfo totalTI = CreatePageCounts(Version.kATTR_PRINT, Version.kATTR_ALL, Version.kATTR_TOTAL);
                queryDiskTotalPageCount(totalTI);

                // Both values must differ from -1 before they are combined. For example, mono 1200
                // and colour 300 are passed on to addTotalDimplexPageCounts, while mono 1200 with
                // colour -1 leaves totalTI with only its disk total.
                if (-1 != monoValue && -1 != colorValue)
                {
                    addTotalDimplexPageCounts(totalTI, monoValue, colorValue);
                }

                // The total entry is added after the optional combination, so the pile holds it
                // whether or not the sums were added.
                PageCountsPile.addElement(totalTI);
                // The paper-size counts read the three static tables built by the constructor, and
                // their results are added to the same pile as the totals.
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);

                // These five helpers each receive the pile and run in this order, after the mono,
                // colour and total entries already added above.
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);

                // The flag is set only here, after every page-count helper has returned, which is
                // what makes later calls skip the work.
                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Builds one TrackedInfo for each of the four colour cartridges and one for staples. Each
        /// cartridge gets levels, manufacture date, model number, serial number and verification
        /// info, followed by status bits decoded from its consumable-state bytes. The staple entry
        /// gets alert levels from three further state values.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The same rule as for page counts applies: TonerInfosQueried is set only at the end,
            // and each pass before that starts a new TonerInfoPile.
            if (!TonerInfosQueried)
            {
                // A fresh pile for this pass. Entries are added only through the checks near the
                // end of this method.
                TonerInfoPile = new Pile();

                // The four colour entries are created before any query, because the later
                // status-decoding block needs all four to exist even if their earlier queries
                // found nothing.
                TrackedInfo blackTI = CreateTonerInfo(Version.kATTR_BLACK);
                TrackedInfo cyanTI = CreateTonerInfo(Version.kATTR_CYAN);
                TrackedInfo magentaTI = CreateTonerInfo(Version.kATTR_MAGENTA);
                TrackedInfo yellowTI = CreateTonerInfo(Version.kATTR_YELLOW);

                // need this for the conumableCurrentState parsing later
                TrackedInfo stapleTI = CreateTonerInfo(Version.kATTR_STAPLE);

                // The flag is set to true before the first query. Each query below is wrapped in
                // its own catch for EapMpsBillingNoDataAddedException, so one step that adds
                // nothing does not stop the next step for the same cartridge.
                bool blackSuccess = false;
                try
                {
                    blackSuccess = true;
                    // Level and max level are read as a pair from the black-specific OIDs.
                    try
                    {
                        queryToner_Ink_Levels(blackTI, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The third argument names the element the date is stored under, and the
                        // fourth is the OID's name, which is passed alongside the OID itself.
                        queryConsumStatManufactDate(blackTI, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                            Version.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            nameof(SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Black uses supplies description index 1. The cyan, magenta and yellow
                        // blocks use indices 2, 3 and 4, matching the entries in
                        // bucketLevelOidsToQuery.
                        QueryConsumableModelNumber(blackTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                            Version.kCARTRIDGE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blackTI, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                            Version.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            nameof(SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The string "1" here must match
                        // RetrieveCartridgeVerificationInfoOids("1") in
                        // PopulateListWithSnmpGetOids, so that the OID list covers what this call
                        // reads. The other colours use "2" to "4".
                        RetrieveCartridgeVerificationInfo(blackTI, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan repeats the black sequence step for step, using the cyan OIDs, description
                // index 2 and verification key "2".
                bool cyanSuccess = false;
                try
                {
                    cyanSuccess = true;
                    try
                    {
                        queryToner_Ink_Levels(cyanTI, SnmpDefs.kOID_CYAN_TONER_LEVEL,
                            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(cyanTI, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                            Version.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            nameof(SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(cyanTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                            Version.kCARTRIDGE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanTI, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                            Version.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            nameof(SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(cyanTI, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Magenta repeats the same sequence, using the magenta OIDs, description index 3
                // and verification key "3".
                bool magentaSuccess = false;
                try
                {
                    magentaSuccess = true;
                    try
                    {
                        queryToner_Ink_Levels(magentaTI, SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(magentaTI, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                            Version.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            nameof(SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(magentaTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                            Version.kCARTRIDGE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaTI, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                            Version.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            nameof(SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(magentaTI, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Yellow repeats the same sequence, using the yellow OIDs, description index 4 and
                // verification key "4".
                bool yellowSuccess = false;
                try
                {
                    yellowSuccess = true;
                    try
                    {
                        queryToner_Ink_Levels(yellowTI, SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(yellowTI, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                            Version.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                            nameof(SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(yellowTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                            Version.kCARTRIDGE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowTI, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                            Version.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                            nameof(SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER));
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(yellowTI, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The outer catch takes any exception from building the lists and table below, so
                // a failure there skips status decoding without ending the method.
                try
                {
                    Hashtable ciphers = Hashtable.Synchronized(new Hashtable());

                    ArrayList tis = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList tis2 = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList tis3 = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList tis4 = ArrayList.Synchronized(new ArrayList(1));

                    tis.Add(blackTI);
                    tis2.Add(cyanTI);
                    tis3.Add(magentaTI);
                    tis4.Add(yellowTI);

                    ciphers["1"] = tis;
                    ciphers["2"] = tis2;
                    ciphers["3"] = tis3;
                    ciphers["4"] = tis4;


                    try
                    {
                        // All four state byte arrays are fetched before any of them is decoded.
                        // Since they share one try, a failure on any of the four fetches skips
                        // decoding for every cartridge.
                        sbyte[] inputBytesList =
                            QueryBinaryObject(
                                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
                                $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}1.0");
                        sbyte[] inputBytesList2 =
                            QueryBinaryObject(
                                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
                                $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}2.0");
                        sbyte[] inputBytesList3 =
                            QueryBinaryObject(
                                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
                                $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}3.0");
                        sbyte[] inputBytesList4 =
                            QueryBinaryObject(
                                SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
                                $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}4.0");

                        // Each row here is matched by position with the row of valuesToAdd that
                        // has the same index. Rows two and three share the same first value, kTWO,
                        // and differ only in their mask.
                        sbyte[][] bitMaskValues =
                        {
                            new[] {(sbyte) SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
                            new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                            new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                        };

                        // All three rows write the control-panel state element: the first two
                        // write kALERT_LOW and the third writes kALERT_OUT, each paired with the
                        // mask row at the same position.
                        string[][] valuesToAdd =
                        {
                            new[] {Version.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                            new[] {Version.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                            new[] {Version.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                        };


                        // Decoding runs only when authenticateCartridge returns true for the
                        // cartridge's bytes, which it is given along with their length, kZERO,
                        // kTHREE and kVALID_STATUS_MASK. A cartridge that fails this check gets no
                        // state element from this block.
                        if (authenticateCartridge(blackTI, inputBytesList, inputBytesList.Length,
                            SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                            decodeByteResults_AddTextInfoElement(blackTI, inputBytesList, bitMaskValues, valuesToAdd);

                        if (authenticateCartridge(cyanTI, inputBytesList2, inputBytesList2.Length,
                            SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                            decodeByteResults_AddTextInfoElement(cyanTI, inputBytesList2, bitMaskValues, valuesToAdd);

                        if (authenticateCartridge(magentaTI, inputBytesList3, inputBytesList3.Length,
                            SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                            decodeByteResults_AddTextInfoElement(magentaTI, inputBytesList3, bitMaskValues, valuesToAdd);

                        if (authenticateCartridge(yellowTI, inputBytesList4, inputBytesList4.Length,
                            SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                            decodeByteResults_AddTextInfoElement(yellowTI, inputBytesList4, bitMaskValues, valuesToAdd);
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }


                // An entry is added when its flag is set or when decoding stored a control-panel
                // state element on it. The second check is why decoding had to run before these
                // lines.
                if (blackSuccess || blackTI.getElement(Version.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(blackTI);
                if (cyanSuccess || cyanTI.getElement(Version.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(cyanTI);
                if (magentaSuccess || magentaTI.getElement(Version.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(magentaTI);
                if (yellowSuccess || yellowTI.getElement(Version.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(yellowTI);

                // Each of the three staple state values has its own success flag and value, so a
                // failed read of one leaves the other two usable.
                bool cSuccess = false;
                bool cSuccess2 = false;
                bool cSuccess3 = false;

                // These start at 0 and are read only when the matching flag is true, so a failed
                // fetch never feeds this default into the bit tests.
                int inputByteValue = 0;
                int inputByteValue2 = 0;
                int inputByteValue3 = 0;

                // State indices 13.0, 14.0 and 15.0 are read as whole integers through
                // convertBytesToInt rather than through the mask-table decoding used for the
                // cartridges.
                try
                {
                    sbyte[] inputBytesList =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0",
                            $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}13.0");
                    inputByteValue = convertBytesToInt(inputBytesList);
                    cSuccess = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList2 =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0",
                            $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}14.0");
                    inputByteValue2 = convertBytesToInt(inputBytesList2);
                    cSuccess2 = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList3 =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "15.0",
                            $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}15.0");
                    inputByteValue3 = convertBytesToInt(inputBytesList3);
                    cSuccess3 = true;
                }
                catch (Exception)
                {
                }

                // Bit 12 is tested before bit 11, so a value with both bits set reports empty. For
                // example, a value with both set gives kALERT_EMPTY for both elements, and a value
                // with neither set gives kALERT_OK.
                if (cSuccess)
                {
                    string mCode1;
                    string mCode2;

                    if ((inputByteValue & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        mCode1 = SnmpDefs.kALERT_EMPTY;
                        mCode2 = SnmpDefs.kALERT_EMPTY;
                    }
                    else if ((inputByteValue & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        mCode1 = SnmpDefs.kALERT_LOW;
                        mCode2 = SnmpDefs.kALERT_LOW;
                    }
                    else
                    {
                        // In the OK case only the level element is written. The control-panel
                        // state element is left absent.
                        mCode1 = SnmpDefs.kALERT_OK;
                        mCode2 = null;
                    }

                    // The first state value writes the primary level and control-panel elements.
                    // 14.0 and 15.0 below write the secondary and tertiary elements of the same
                    // staple entry.
                    AddTextInfo(stapleTI, Version.kTONERLEVEL_ELEMENT, mCode1);
                    if(mCode2 != null)
                        AddTextInfo(stapleTI, Version.kTONERCONTROLPANELSTATE_ELEMENT, mCode2);
                }

                // This block repeats the same bit-12-then-bit-11 rule for state 14.0, storing into
                // the secondary elements.
                if (cSuccess2)
                {
                    string mCode1;
                    string mCode2;

                    if ((inputByteValue2 & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        mCode1 = SnmpDefs.kALERT_EMPTY;
                        mCode2 = SnmpDefs.kALERT_EMPTY;
                    }
                    else if ((inputByteValue2 & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        mCode1 = SnmpDefs.kALERT_LOW;
                        mCode2 = SnmpDefs.kALERT_LOW;
                    }
                    else
                    {
                        mCode1 = SnmpDefs.kALERT_OK;
                        mCode2 = null;
                    }

                    AddTextInfo(stapleTI, Version.kTONERLEVELSECONDARY_ELEMENT, mCode1);
                    if(mCode2 != null)
                        AddTextInfo(stapleTI, Version.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, mCode2);
                }

                // This block repeats the same rule for state 15.0, storing into the tertiary
                // elements.
                if (cSuccess3)
                {
                    string mCode1;
                    string mCode2;

                    if ((inputByteValue3 & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        mCode1 = SnmpDefs.kALERT_EMPTY;
                        mCode2 = SnmpDefs.kALERT_EMPTY;
                    }
                    else if ((inputByteValue3 & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        mCode1 = SnmpDefs.kALERT_LOW;
                        mCode2 = SnmpDefs.kALERT_LOW;
                    }
                    else
                    {
                        mCode1 = SnmpDefs.kALERT_OK;
                        mCode2 = null;
                    }

                    AddTextInfo(stapleTI, Version.kTONERLEVELTERTIARY_ELEMENT, mCode1);
                    if(mCode2 != null)
                        AddTextInfo(stapleTI, Version.kTONERCONTROLPANELSTATETERTIARY_ELEMENT, mCode2);
                }

                // The staple entry is added when at least one of the three reads succeeded. If all
                // three failed, it is not added.
                if (cSuccess || cSuccess2 || cSuccess3)
                    TonerInfoPile.addElement(stapleTI);

                // The flag is set after every toner and staple step has run, however many of them
                // produced data.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Handles supply indices 5 to 12 (four drums, transfer, fuser, roller, document feeder
        /// kit). Each supply follows the same two-part pattern and is added to ConsumablesPile if
        /// either part succeeds.
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                // The flag is reset to false before each supply after the first, so one supply's
                // result never decides whether the next is added.
                bool success = false;
                ConsumablesPile = new Pile();

                // The masks are the same as in DoTonerInfoQueries, but here they are paired with
                // the maintenance-kit control-panel element instead of the toner one.
                sbyte[][] bitMaskValues =
                {
                    new[] {(sbyte) SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
                    new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                    new[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                };

                // Each row is matched by position with bitMaskValues: two rows write kALERT_LOW
                // and the last writes kALERT_OUT.
                string[][] valuesToAdd =
                {
                    new[] {Version.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                    new[] {Version.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                    new[] {Version.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                };

                #region DRUMS

                // The black drum uses supply index 5 for its description, level, max capacity and
                // state 5.0. The following supplies step through indices 6 to 12 in the same order
                // as in bucketLevelOidsToQuery.
                TrackedInfo blackDrumTI = CreateConsumable(Version.kATTR_BLACK_DRUM);
                // The first part reads the model number and then the level and max-capacity pair.
                // Because they share one try, a failed model-number read also skips the level
                // read.
                try
                {
                    // Here the model number is stored under the consumable element, not the
                    // cartridge element used for toner.
                    QueryConsumableModelNumber(blackDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}5");
                    queryMaintenanceKitsCheckForNeg2(blackDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}5",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}5");
                    success = true;
                }
                catch (Exception)
                {
                }

                // The second part runs whatever happened in the first. It decodes the state bytes
                // with the masks above, so it can mark the supply even when the model and level
                // reads failed.
                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}5.0");
                    decodeByteResults_AddTextInfoElement(blackDrumTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                // The drum is added when either part reached its success assignment. If both parts
                // failed, it is dropped.
                if (success)
                    ConsumablesPile.addElement(blackDrumTI);

                // The cyan drum repeats the pattern with index 6. Magenta and yellow use 7 and 8.
                success = false;
                TrackedInfo cyanDrumTI = CreateConsumable(Version.kATTR_CYAN_DRUM);
                try
                {
                    QueryConsumableModelNumber(cyanDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}6");
                    queryMaintenanceKitsCheckForNeg2(cyanDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}6",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}6");
                    success = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}6.0");
                    decodeByteResults_AddTextInfoElement(cyanDrumTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(cyanDrumTI);

                success = false;
                TrackedInfo magentaDrumTI = CreateConsumable(Version.kATTR_MAGENTA_DRUM);
                try
                {
                    QueryConsumableModelNumber(magentaDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}7");
                    queryMaintenanceKitsCheckForNeg2(magentaDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}7",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}7");
                    success = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}7.0");
                    decodeByteResults_AddTextInfoElement(magentaDrumTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(magentaDrumTI);

                success = false;
                TrackedInfo yellowDrumTI = CreateConsumable(Version.kATTR_YELLOW_DRUM);
                try
                {
                    QueryConsumableModelNumber(yellowDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}8");
                    queryMaintenanceKitsCheckForNeg2(yellowDrumTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}8",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}8");
                    success = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}8.0");
                    decodeByteResults_AddTextInfoElement(yellowDrumTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(yellowDrumTI);

                #endregion

                #region TRANSFERS

                // The transfer supply follows the same two-part pattern at index 9.
                success = false;
                TrackedInfo transferTI = CreateConsumable(Version.kATTR_TRANSFER);
                try
                {
                    QueryConsumableModelNumber(transferTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}9");
                    queryMaintenanceKitsCheckForNeg2(transferTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}9",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}9");
                    success = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}9.0");
                    decodeByteResults_AddTextInfoElement(transferTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(transferTI);

                #endregion

                #region FUSERS

                // The fuser follows the same pattern at index 10.
                success = false;
                TrackedInfo fuserTI = CreateConsumable(Version.kATTR_FUSER);
                try
                {
                    QueryConsumableModelNumber(fuserTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}10");
                    queryMaintenanceKitsCheckForNeg2(fuserTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}10",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}10");
                    success = true;
                }
                catch (Exception)
                {
                }

                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}10.0");
                    decodeByteResults_AddTextInfoElement(fuserTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(fuserTI);

                #endregion

                #region ROLLERS

                // The roller follows the same pattern at index 11.
                success = false;
                TrackedInfo rollerTI = CreateConsumable(Version.kATTR_ROLLER);
                try
                {
                    QueryConsumableModelNumber(rollerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}11");
                    queryMaintenanceKitsCheckForNeg2(rollerTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}11",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}11");
                    success = true;
                }
                catch (Exception)
                {
                }


                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}11.0");
                    decodeByteResults_AddTextInfoElement(rollerTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(rollerTI);

                #endregion

                #region DOC KITS

                // The document feeder kit follows the same pattern at index 12, the last supply
                // index listed in bucketLevelOidsToQuery.
                success = false;
                TrackedInfo dockitsTI = CreateConsumable(Version.kATTR_DOC_FEEDER_KIT);
                try
                {
                    QueryConsumableModelNumber(dockitsTI, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "12",
                        Version.kCONSUMABLE_MODEL_NUMBER_ELEMENT, $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP)}12");
                    queryMaintenanceKitsCheckForNeg2(dockitsTI, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "12",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "12", $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL)}12",
                        $"{nameof(SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY)}12");
                    success = true;
                }
                catch (Exception)
                {
                }


                try
                {
                    sbyte[] inputBytesList = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0",
                        $"{nameof(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE)}12.0");
                    decodeByteResults_AddTextInfoElement(dockitsTI, inputBytesList, bitMaskValues, valuesToAdd);
                    success = true;
                }
                catch (Exception)
                {
                }

                if (success)
                    ConsumablesPile.addElement(dockitsTI);

                #endregion

                // The flag is set after all eight supplies have been tried, including when none
                // were added.
                ConsumablesQueried = true;
            }
        }

        /// <summary>
        /// Builds a new EioInfoPile, has queryEioInfo fill it, and then sets the flag so later
        /// calls keep the same pile.
        /// </summary>
        protected internal override void DoEioInfoQueries()
        {
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Adds to OidsListToQuery every OID read by the query methods above, so the list covers
        /// their requests. The paper-size part depends on the static tables, so the constructor
        /// must already have run.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each direct OID is wrapped as an SnmpGet tuple, so every entry of
            // bucketLevelOidsToQuery is requested with a plain get.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery
                .Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            // These lists match the helpers called in DoPageCountQueries, one list for each
            // helper.
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // The paper-size OIDs are derived from the same three static tables passed to
            // querySumMonoColorPaperSizeCounts, plus the KPaper values. Changing the paper list in
            // createPaperSizeArray changes both.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(_comboPaperSizes,
                _monoPaperSizes, _colorPaperSizes, KPaperTotalCharge, KPaperSimplexUnit, KPaperSimplexCount,
                KPaperDuplexUnit, KPaperDuplexCount));
            OidsListToQuery.AddRange(RetrieveOids.QueryMopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryTotalCopyPrintedCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyJobScanCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDigitalSendCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            // The keys "1" to "4" match the RetrieveCartridgeVerificationInfo calls for black,
            // cyan, magenta and yellow.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));            
            // The EIO OIDs are added last, matching the EIO query.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
