/*
 * Gathers billing and supply data from one printer over SNMP and files it into four piles: page
 * counts, toner, consumables and EIO info. The constructor builds three static paper-size tables
 * that every instance shares, and the page-count pass reads them. Each Do*Queries override starts
 * a fresh pile, fills it through inherited query helpers, and then sets its queried flag, so later
 * calls return at once. In the toner pass, four colour cartridges are read field by field, their
 * binary state words are checked before a control panel alert is attached, and three extra toner
 * state words become alert strings on one further record. The consumable pass reads seven drum and
 * maintenance items by their supply index, and a private helper gathers the same OIDs into one
 * SNMP GET list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Overrides the four query hooks of SolvoZo. Each hook runs once per instance and leaves its
    /// results in the matching inherited pile. All device access goes through inherited helpers,
    /// which receive the OID string and, in most calls, a readable OID name.
    /// </summary>
    public class DeviceBucket_68 : SolvoZo
    {
        /// <summary>
        /// Per-bucket OID requests.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
            SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
            // Cartridge OIDs
            // Black Cartridge
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
            // Cyan Cartridge
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
            // Magenta Cartridge
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
            // Yellow Cartridge
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
            // Toner LEDM OIDs
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0",
            // Secondary toner
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0",
            // Tertiary toner
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0",
            // quaternary toner
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0",
            // Consumables
            // Drum Black
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",

            // Drum Cyan
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",

            // Drum Magenta
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",

            // Drum Yellow
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",

            // Transfer
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",

            // Fuser
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",

            // Pickup Roller
            SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
            SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11",
            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0"
        };

        /// <summary>
        /// Shared by every instance and null until the first constructor runs createPaperSizeArray.
        /// The combined, mono and colour tables are all built from one list of paper-size
        /// attributes, each with its own set of paper-size OIDs.
        /// </summary>
        private static string[][] _comboPaperSizes;
        private static string[][] _monoPaperSizes;
        private static string[][] _colorPaperSizes;

        /// <summary>
        /// The credentials and address go straight to the base class. The paper tables are then
        /// built here so they exist before any page-count or OID-list method reads them.
        /// </summary>
        public DeviceBucket_68(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // If this call is dropped, querySumMonoColorPaperSizeCounts and
            // PopulateListWithSnmpGetOids would be handed null tables on a fresh process.
            createPaperSizeArray();
        }

        /// <summary>
        /// Performs the actions necessary to create some paper sizes variables that are used inside methods in this class.
        /// </summary>
        private void createPaperSizeArray()
        {
            lock (this)
            {
                // Testing the mono table is enough to skip the rebuild: a non-null value means an
                // earlier constructor already ran this block, and later instances reuse its
                // arrays.
                if (_monoPaperSizes == null)
                {
                    // The trailing numbers are the paper indices named in each constant, listed in
                    // ascending order. The same list feeds all three tables, so to add a size,
                    // extend this list once rather than each table.
                    String[] paperIndexArray =
                    {
                        ApplianceDefs.kATTR_EXEC_1,              // 1
                        ApplianceDefs.kATTR_LETTER_2,            // 2
                        ApplianceDefs.kATTR_LEGAL_3,             // 3
                        ApplianceDefs.kATTR_85X13_10,            // 10
                        ApplianceDefs.kATTR_11X17_11,            // 11
                        ApplianceDefs.kATTR_55X85_15,            // 15
                        ApplianceDefs.kATTR_16K_17,              // 17
                        ApplianceDefs.kATTR_8K_19,               // 19
                        ApplianceDefs.kATTR_A6_24,               // 24
                        ApplianceDefs.kATTR_A5_25,               // 25
                        ApplianceDefs.kATTR_A4_26,               // 26
                        ApplianceDefs.kATTR_A3_27,               // 27
                        ApplianceDefs.kATTR_8K_270X390_33,       // 33
                        ApplianceDefs.kATTR_16K_195X270_34,      // 34
                        ApplianceDefs.kATTR_8K_260X368_35,       // 35
                        ApplianceDefs.kATTR_ISO_SRA3_38,         // 38
                        ApplianceDefs.kATTR_ISORA3_39,           // 39
                        ApplianceDefs.kATTR_JISB6_44,            // 44
                        ApplianceDefs.kATTR_JISB5_45,            // 45
                        ApplianceDefs.kATTR_JISB4_46,            // 46
                        ApplianceDefs.kATTR_JPOSTS_71,           // 71
                        ApplianceDefs.kATTR_JPOSTD_72,           // 72
                        ApplianceDefs.kATTR_4X6_74,              // 74
                        ApplianceDefs.kATTR_5X8_75,              // 75
                        ApplianceDefs.kATTR_MONARCH_80,          // 80
                        ApplianceDefs.kATTR_COM10_81,            // 81
                        ApplianceDefs.kATTR_16K_184X260_89,      // 89
                        ApplianceDefs.kATTR_INTDL_90,            // 90
                        ApplianceDefs.kATTR_INTC5_91,            // 91
                        ApplianceDefs.kATTR_INTC6_92,            // 92
                        ApplianceDefs.kATTR_INTB5_100,           // 100
                        ApplianceDefs.kATTR_CUSTOM_101,          // 101
                        ApplianceDefs.kATTR_ENV9_102,            // 102
                        ApplianceDefs.kATTR_TABLOID_EXTRA_120,   // 120
                        ApplianceDefs.kATTR_LETTER_R_258,        // 258
                        ApplianceDefs.kATTR_A4_R_282,            // 282
                        ApplianceDefs.kATTR_UNKNOWN_32767        // 32767
                    };
                    // The combined table gets its own OID set and a final argument of 2. The mono
                    // and colour tables below both take 6 and differ only in the OID set passed.
                    _comboPaperSizes = BuildPaperSizeArray(paperIndexArray, CombinedTotalPaperSizeOids, 2);
                    _monoPaperSizes = BuildPaperSizeArray(paperIndexArray, MonoPaperSizeOids, 6);
                    _colorPaperSizes = BuildPaperSizeArray(paperIndexArray, ColorPaperSizeOids, 6);
                }
            }
        }

        ///
        ///  -----------------------------------------
        ///  -- Code to query the page counts from printer SNMP queries / manipulate pagecount pile.
        ///  -----------------------------------------
        ///  
        protected internal override void DoPageCountQueries()
        {
            // The pile is rebuilt only while PageCountsQueried is false. If a helper throws out of
            // this block, the flag stays false and the next call starts over.
            if (!PageCountsQueried)
            {
                // A new Pile replaces any earlier one, so a retry after a failed pass never mixes
                // old and new elements.
                PageCountsPile = new Pile();

                // mono pagecount, mono charge
                TrackedInfo monoPageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_MONOCHROME,
                    ApplianceDefs.kATTR_TOTAL);
                // Fills the mono total with the disk page count and attaches the mono charge read
                // from the given OID. The string argument is the readable name of that OID.
                queryDiskTotalPageCount(monoPageCount, SnmpDefs.kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_MONO_TOTAL_CHARGE");
                // The returned duplex count is kept for the all-colours total further down. A
                // return of -1 tells that step to skip the sum.
                int monoPageCountDimplex = queryMonoDimplexPageCounts(monoPageCount);
                // Mono goes into the pile first, then colour, then the total, then the paper-size
                // rows.
                PageCountsPile.addElement(monoPageCount);

                // color pagecount, color charge
                TrackedInfo colorPageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR,
                    ApplianceDefs.kATTR_TOTAL);
                // Same pattern as the mono record, with the colour charge OID and name.
                queryDiskTotalPageCount(colorPageCount, SnmpDefs.kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE,
                    "kOID_USAGE_PRINTER_COLOR_TOTAL_CHARGE");
                int colorPageCountDimplex = queryColorDimplexPageCounts(colorPageCount);
                PageCountsPile.addElement(colorPageCount);

                // total pagecount, no charge
                TrackedInfo totalPageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);
                // This overload takes no charge OID, so the total record carries only the page
                // count.
                queryDiskTotalPageCount(totalPageCount);
                // The duplex totals are summed only when both helpers returned a count. For
                // example, mono 120 and colour 40 are passed on together, but a single -1 from
                // either side leaves the total without duplex data.
                if (monoPageCountDimplex != -1 && colorPageCountDimplex != -1)
                {
                    addTotalDimplexPageCounts(totalPageCount, monoPageCountDimplex, colorPageCountDimplex);
                }

                PageCountsPile.addElement(totalPageCount);

                // this handles the combined mono color paper size counts
                querySumMonoColorPaperSizeCounts(PageCountsPile, _comboPaperSizes, _monoPaperSizes, _colorPaperSizes);
                // Set only after the paper-size sums have been added to the pile. An exception
                // anywhere above leaves the flag false.
                PageCountsQueried = true;
            }
        }

        /// 
        /// ----------------------------------
        ///  -- Code to query the Toner Ink from printer SNMP queries / manipulate toner ink pile
        ///  ------------------------------
        /// 
        protected internal override void DoTonerInfoQueries()
        {
            // As with page counts, TonerInfoPile is rebuilt only while TonerInfosQueried is false.
            // Only a normal run to the end sets that flag.
            if (!TonerInfosQueried)
            {
                // A new pile is started on every run that gets past the flag test.
                TonerInfoPile = new Pile();

                // create five TrackedInfo objs
                TrackedInfo blackCartridge = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                // The four colour records hold cartridge fields. The fifth one, created below,
                // collects only the status of the three extra toner state words.
                TrackedInfo cyanCartridge = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaCartridge = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowCartridge = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                // Nothing is queried into this record per cartridge. It enters the pile only if at
                // least one of the state words at suffixes 12.0 to 14.0 can be read.
                TrackedInfo secondaryCartridge = CreateTonerInfo(ApplianceDefs.kATTR_STAPLE);

                bool blackCartridgeAdded = false;
                try
                {
                    blackCartridgeAdded = true;

                    // Each field query has its own catch of EapMpsBillingNoDataAddedException, so
                    // one empty field does not stop the next field being read for the same
                    // cartridge. Exceptions of any other type are not caught here or by the outer
                    // catch, so they leave the method with the flag unset.
                    try
                    {
                        // Reads the current and maximum toner levels for the black cartridge. The
                        // other cartridges use the same call with their own OIDs.
                        queryToner_Ink_Levels(blackCartridge, SnmpDefs.kOID_BLACK_TONER_LEVEL,
                            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(blackCartridge, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The model number comes from the marker supplies description at index 1.
                        // Cyan, magenta and yellow use indices 2, 3 and 4, the same indices as
                        // their state OIDs.
                        QueryConsumableModelNumber(blackCartridge, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(blackCartridge, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The position string matches the supply index used for the description
                        // OID and the key used in RetrieveCartridgeVerificationInfoOids, so the
                        // OID list and this query stay aligned.
                        RetrieveCartridgeVerificationInfo(blackCartridge, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool cyanCartridgeAdded = false;
                try
                {
                    cyanCartridgeAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(cyanCartridge, SnmpDefs.kOID_CYAN_TONER_LEVEL,
                            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(cyanCartridge, SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_CYAN_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(cyanCartridge, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(cyanCartridge, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(cyanCartridge, "2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool magentaCartridgeAdded = false;
                try
                {
                    magentaCartridgeAdded = true;

                    try
                    {
                        queryToner_Ink_Levels(magentaCartridge, SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(magentaCartridge, SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(magentaCartridge, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(magentaCartridge, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(magentaCartridge, "3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool yellowCartridgeAdded = false;
                try
                {
                    yellowCartridgeAdded = true;
                    try
                    {
                        queryToner_Ink_Levels(yellowCartridge, SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(yellowCartridge, SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                            ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_YELLOW_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        QueryConsumableModelNumber(yellowCartridge, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4",
                            ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatCartSerialNum(yellowCartridge, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                            ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        RetrieveCartridgeVerificationInfo(yellowCartridge, "4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The checks to verify whether a cartridge has is authenticated or not starts here.
                try
                {
                    Hashtable cartContainer = Hashtable.Synchronized(new Hashtable());

                    ArrayList cartGrp1 = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cartGrp2 = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cartGrp3 = ArrayList.Synchronized(new ArrayList(1));
                    ArrayList cartGrp4 = ArrayList.Synchronized(new ArrayList(1));

                    // Add the boring data to each arrayList
                    ((ArrayList) cartGrp1).Add(blackCartridge);
                    ((ArrayList) cartGrp2).Add(cyanCartridge);
                    ((ArrayList) cartGrp3).Add(magentaCartridge);
                    ((ArrayList) cartGrp4).Add(yellowCartridge);


                    // Set up the container to map the cartridge position ( which we queried above )
                    // TO the cartridges pile of TrackedInfo objects so we can know EXACTLY which
                    // trackedInfo obj to verify or not verify when this is finished
                    cartContainer["1"] = cartGrp1;
                    cartContainer["2"] = cartGrp2;
                    cartContainer["3"] = cartGrp3;
                    cartContainer["4"] = cartGrp4;

                    
                    // All four state reads and all four checks share one try. If any read or check
                    // throws, that cartridge and every one after it get no control panel element.
                    // The catch is silent, and the pile step below still runs.
                    try
                    {
                        // Each cartridge's state word is fetched as raw signed bytes. The arrays
                        // are read before any check runs, so one failed fetch stops the checks for
                        // all four cartridges.
                        sbyte[] byteCartridgeResults1 = QueryBinaryObject(
                            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                        
                        sbyte[] byteCartridgeResults2 = QueryBinaryObject(
                            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                        
                        sbyte[] byteCartridgeResults3 = QueryBinaryObject(
                            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                        
                        sbyte[] byteCartridgeResults4 = QueryBinaryObject(
                            SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");

                        // Each row holds a value and a mask from SnmpDefs. It lines up with the
                        // row of results2 at the same index: the first two rows lead to kALERT_LOW
                        // and the third to kALERT_OUT.
                        sbyte[][] mapValues2 =
                        {
                            new sbyte[] {(sbyte) SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK},
                            new sbyte[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                            new sbyte[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                        };
                        // Every row writes the toner control panel state element and differs only
                        // in the alert value. A cartridge may therefore end up with a control
                        // panel state of low or out.
                        string[][] results2 =
                        {
                            new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                            new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                            new[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                        };

                        // See if cart1 is authenticated and add to Pile if so.
                        if (authenticateCartridge(blackCartridge, byteCartridgeResults1,
                            byteCartridgeResults1.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                            SnmpDefs.kVALID_STATUS_MASK))
                        {
                            // Add Toner control panel info
                            decodeByteResults_AddTextInfoElement(blackCartridge, byteCartridgeResults1,
                                mapValues2, results2);
                        }

                        // Repeat for cart 2
                        if (authenticateCartridge(cyanCartridge, byteCartridgeResults2,
                            byteCartridgeResults2.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                            SnmpDefs.kVALID_STATUS_MASK))
                        {
                            // The decode step runs only when authenticateCartridge accepts the
                            // cartridge's bytes. The check receives the full byte length, kZERO,
                            // kTHREE and the valid status mask, and the same arguments are used
                            // for all four cartridges.
                            decodeByteResults_AddTextInfoElement(cyanCartridge, byteCartridgeResults2, mapValues2,
                                results2);
                        }

                        // Repeat for cart 3
                        if (authenticateCartridge(magentaCartridge, byteCartridgeResults3,
                            byteCartridgeResults3.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                            SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(magentaCartridge, byteCartridgeResults3, mapValues2,
                                results2);
                        }

                        // repeat for cart 4
                        if (authenticateCartridge(yellowCartridge, byteCartridgeResults4,
                            byteCartridgeResults4.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                            SnmpDefs.kVALID_STATUS_MASK))
                        {
                            decodeByteResults_AddTextInfoElement(yellowCartridge, byteCartridgeResults4, mapValues2,
                                results2);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }

                //The checks to verify whether a cartridge has is authenticated or not starts here.
                // Retrieve the 4On (quad) toner
                bool isPrimaryToner = false;
                // Each flag is set only after its state word has been fetched and converted. If
                // either call throws, the flag stays false and its level stays 0.
                bool isSecondaryToner = false;
                bool isTertiaryToner = false;
                int primaryLevel = 0;
                int secondaryLevel = 0;
                int tertiaryLevel = 0;
                try
                {
                    // Index 12.0 feeds the record's primary level and status elements. Index 13.0
                    // feeds its secondary elements and 14.0 its tertiary ones.
                    sbyte[] byteCartridgeResults = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "12.0", "kOID_CONSUMABLE_CURRENT_STATE12.0");
                    // The flag is assigned after the conversion, so an exception from
                    // convertBytesToInt leaves this toner marked as absent.
                    primaryLevel = convertBytesToInt(byteCartridgeResults);
                    isPrimaryToner = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    sbyte[] byteCartridgeResults = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "13.0", "kOID_CONSUMABLE_CURRENT_STATE13.0");
                    secondaryLevel = convertBytesToInt(byteCartridgeResults);
                    isSecondaryToner = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    sbyte[] byteCartridgeResults = QueryBinaryObject(
                        SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "14.0", "kOID_CONSUMABLE_CURRENT_STATE14.0");
                    tertiaryLevel = convertBytesToInt(byteCartridgeResults);
                    isTertiaryToner = true;
                }
                catch (Exception)
                {
                    //ignored
                }

                // A colour cartridge enters the pile when its flag is set or when the decode step
                // above attached a control panel state element to it.
                if (blackCartridgeAdded || blackCartridge.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) 
                {
                    TonerInfoPile.addElement(blackCartridge);
                }
                if (cyanCartridgeAdded || cyanCartridge.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null) 
                {
                    TonerInfoPile.addElement(cyanCartridge);
                }
                if (magentaCartridgeAdded ||
                    magentaCartridge.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(magentaCartridge);
                }
                if (yellowCartridgeAdded || yellowCartridge.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(yellowCartridge);
                }

                // The three blocks below share one rule. The kINT_BIT_11 test runs first and gives
                // low. Otherwise the kINT_BIT_12 test gives empty. Otherwise the level is OK and
                // no control panel element is written.
                if (isPrimaryToner)
                {
                    string secondaryOrTertiaryStatus;
                    string tonerControlPanelStatus;
                    // Because the first test wins, a value with both bits set is reported as low,
                    // not empty.
                    if ((primaryLevel & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        // configurable low
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_LOW;
                        tonerControlPanelStatus = SnmpDefs.kALERT_LOW;
                    }
                    else if ((primaryLevel & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        // firmware level is low
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_EMPTY;
                        tonerControlPanelStatus = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_OK;
                        // Null here means only the level element is added for a reading that is
                        // OK.
                        tonerControlPanelStatus = null;
                    }

                    // Primary status goes into the plain toner level element. The secondary and
                    // tertiary blocks use their own element names on the same record.
                    AddTextInfo(secondaryCartridge, ApplianceDefs.kTONERLEVEL_ELEMENT,
                        secondaryOrTertiaryStatus);

                    if (tonerControlPanelStatus != null)
                    {
                        AddTextInfo(secondaryCartridge, ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT,
                            tonerControlPanelStatus);
                    }
                }

                // Independent of the primary block, so a failed read at 12.0 does not hide a good
                // reading at 13.0.
                if (isSecondaryToner)
                {
                    string secondaryOrTertiaryStatus;
                    string tonerControlPanelStatus;
                    if ((secondaryLevel & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        // configurable low
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_LOW;
                        tonerControlPanelStatus = SnmpDefs.kALERT_LOW;
                    }
                    else if ((secondaryLevel & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        // firmware level is low
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_EMPTY;
                        tonerControlPanelStatus = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        secondaryOrTertiaryStatus = SnmpDefs.kALERT_OK;
                        tonerControlPanelStatus = null;
                    }

                    // The element names stay distinct so the three readings can sit side by side
                    // on one record without overwriting each other.
                    AddTextInfo(secondaryCartridge,
                        ApplianceDefs.kTONERLEVELSECONDARY_ELEMENT, secondaryOrTertiaryStatus);
                    if (tonerControlPanelStatus != null)
                    {
                        AddTextInfo(secondaryCartridge,
                            ApplianceDefs.kTONERCONTROLPANELSTATESECONDARY_ELEMENT, tonerControlPanelStatus);
                    }
                }

                // Same bit tests as above, applied to the word read at 14.0.
                if (isTertiaryToner)
                {
                    string tertiaryStatus;
                    string tonerControlPanelStatus;
                    if ((tertiaryLevel & SnmpDefs.kINT_BIT_11) == SnmpDefs.kINT_BIT_11)
                    {
                        // configurable low
                        tertiaryStatus = SnmpDefs.kALERT_LOW;
                        tonerControlPanelStatus = SnmpDefs.kALERT_LOW;
                    }
                    else if ((tertiaryLevel & SnmpDefs.kINT_BIT_12) == SnmpDefs.kINT_BIT_12)
                    {
                        // firmware level is low
                        tertiaryStatus = SnmpDefs.kALERT_EMPTY;
                        tonerControlPanelStatus = SnmpDefs.kALERT_EMPTY;
                    }
                    else
                    {
                        tertiaryStatus = SnmpDefs.kALERT_OK;
                        tonerControlPanelStatus = null;
                    }

                    AddTextInfo(secondaryCartridge,
                        ApplianceDefs.kTONERLEVELTERTIARY_ELEMENT, tertiaryStatus);
                    if (tonerControlPanelStatus != null)
                    {
                        AddTextInfo(secondaryCartridge,
                            ApplianceDefs.kTONERCONTROLPANELSTATETERTIARY_ELEMENT, tonerControlPanelStatus);
                    }
                }

                // The extra record is added only when at least one of the three words was read. If
                // all three reads failed, the record stays out even though it was created.
                if (isPrimaryToner || isSecondaryToner || isTertiaryToner)
                {
                    TonerInfoPile.addElement(secondaryCartridge);
                }

                // Reached only when nothing escaped the blocks above. Failures in the
                // authentication section are swallowed, so they do not stop this flag.
                TonerInfosQueried = true;
            }
        }

        /// 
        /// ----------------------------------
        /// -- Code for collecting the consumables from the HP printer.
        /// ------------------------------
        /// 
        protected internal override void DoConsumableQueries()
        {
            // Runs once per instance, like the other passes. ConsumablesPile is replaced at the
            // start of each run that gets this far.
            if (!ConsumablesQueried)
            {
                // Tracks whether anything was read for the current item. It is reset before each
                // of the seven items so an earlier success cannot pull a later, empty item into
                // the pile.
                bool consumableAdded = false;
                ConsumablesPile = new Pile();
                // Shared by all seven items. Both rows use kTWO with the low or out mask, and they
                // line up with the rows of results3.
                sbyte[][] mapValues3 =
                {
                    new sbyte[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK},
                    new sbyte[] {(sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK}
                };
                // Writes the maintenance kit control panel element, with low or out matching the
                // row that applies in mapValues3.
                string[][] results3 =
                {
                    new[] {ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW},
                    new[] {ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT}
                };

                // 1. black drum
                TrackedInfo blackDrum = CreateConsumable(ApplianceDefs.kATTR_BLACK_DRUM);
                // The model number and the level are read in one try. If the model query succeeds
                // but the level query throws, this block does not set the flag, so the item enters
                // the pile only if its control panel read below succeeds.
                try
                {
                    // Black drum uses supply index 5. The following items use 6 to 11 in the same
                    // order as bucketLevelOidsToQuery.
                    QueryConsumableModelNumber(blackDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "5",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP5");
                    // Takes the level and maximum capacity OIDs plus their readable names.
                    queryMaintenanceKitsCheckForNeg2(blackDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "5",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "5", "kOID_PRTMARKERSUPPLIESLEVEL5",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY5");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                // The control panel state is read separately, so a failure in the model or level
                // query above does not stop it.
                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "5.0",
                            "kOID_CONSUMABLE_CURRENT_STATE5.0");

                    // The state bytes are mapped through mapValues3 and results3 onto the item's
                    // maintenance kit control panel element.
                    decodeByteResults_AddTextInfoElement(blackDrum, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                // The item goes into the pile if either try block completed. When both fail, it is
                // dropped even though it was created.
                if (consumableAdded)
                    ConsumablesPile.addElement(blackDrum);

                // 2. Cyan drum
                consumableAdded = false;
                // The flag was reset just above, so this item's entry depends only on its own two
                // reads.
                TrackedInfo cyanDrum = CreateConsumable(ApplianceDefs.kATTR_CYAN_DRUM);
                try
                {
                    QueryConsumableModelNumber(cyanDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "6",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP6");
                    queryMaintenanceKitsCheckForNeg2(cyanDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "6",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "6", "kOID_PRTMARKERSUPPLIESLEVEL6",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY6");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "6.0",
                            "kOID_CONSUMABLE_CURRENT_STATE6.0");
                    decodeByteResults_AddTextInfoElement(cyanDrum, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(cyanDrum);

                // 3. Magenta drum
                consumableAdded = false;
                // Magenta drum, index 7, with the same two-block pattern.
                TrackedInfo magentaDrum = CreateConsumable(ApplianceDefs.kATTR_MAGENTA_DRUM);
                try
                {
                    QueryConsumableModelNumber(magentaDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "7",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP7");
                    queryMaintenanceKitsCheckForNeg2(magentaDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "7",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "7", "kOID_PRTMARKERSUPPLIESLEVEL7",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY7");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "7.0",
                            "kOID_CONSUMABLE_CURRENT_STATE7.0");

                    decodeByteResults_AddTextInfoElement(magentaDrum, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(magentaDrum);

                // 4. Yellow drum
                consumableAdded = false;
                // Yellow drum, index 8.
                TrackedInfo yellowDrum = CreateConsumable(ApplianceDefs.kATTR_YELLOW_DRUM);
                try
                {
                    QueryConsumableModelNumber(yellowDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "8",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP8");
                    queryMaintenanceKitsCheckForNeg2(yellowDrum, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "8",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "8", "kOID_PRTMARKERSUPPLIESLEVEL8",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY8");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "8.0",
                            "kOID_CONSUMABLE_CURRENT_STATE8.0");

                    decodeByteResults_AddTextInfoElement(yellowDrum, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(yellowDrum);

                // 5. Transfer
                consumableAdded = false;
                // Transfer item, index 9. The drums and the maintenance items are built the same
                // way.
                TrackedInfo transferKit = CreateConsumable(ApplianceDefs.kATTR_TRANSFER);
                try
                {
                    QueryConsumableModelNumber(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "9",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP9");
                    queryMaintenanceKitsCheckForNeg2(transferKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "9",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "9", "kOID_PRTMARKERSUPPLIESLEVEL9",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY9");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "9.0",
                            "kOID_CONSUMABLE_CURRENT_STATE9.0");
                    decodeByteResults_AddTextInfoElement(transferKit, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(transferKit);

                // 6. Fuser
                consumableAdded = false;
                // Fuser, index 10.
                TrackedInfo fuserKit = CreateConsumable(ApplianceDefs.kATTR_FUSER);
                try
                {
                    QueryConsumableModelNumber(fuserKit, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "10",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP10");
                    queryMaintenanceKitsCheckForNeg2(fuserKit, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "10",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "10", "kOID_PRTMARKERSUPPLIESLEVEL10",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY10");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "10.0",
                            "kOID_CONSUMABLE_CURRENT_STATE10.0");
                    decodeByteResults_AddTextInfoElement(fuserKit, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(fuserKit);

                // 7. Pickup Roller
                consumableAdded = false;
                // Pickup roller, index 11, the last supply index read by this pass.
                TrackedInfo pickupRoller = CreateConsumable(ApplianceDefs.kATTR_ROLLER);
                try
                {
                    QueryConsumableModelNumber(pickupRoller, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "11",
                        ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP11");
                    queryMaintenanceKitsCheckForNeg2(pickupRoller, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "11",
                        SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "11", "kOID_PRTMARKERSUPPLIESLEVEL11",
                        "kOID_PRTMARKERSUPPLIESMAXCAPACITY11");
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                try
                {
                    // Get ctrl panel state
                    sbyte[] byteCartridgeResults =
                        QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "11.0",
                            "kOID_CONSUMABLE_CURRENT_STATE11.0");
                    decodeByteResults_AddTextInfoElement(pickupRoller, byteCartridgeResults, mapValues3, results3);
                    consumableAdded = true;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (consumableAdded)
                    ConsumablesPile.addElement(pickupRoller);

                // Set at the end of every run that starts, since all failures in the item blocks
                // are caught and ignored.
                ConsumablesQueried = true;
            }
        }

        /// 
        /// ----------------------------------
        /// -- Code to query the Create EioInfo from printer SNMP queries / manipulate eio_inf pile
        /// ------------------------------
        /// 
        protected internal override void DoEioInfoQueries()
        {
            // Same once-per-instance pattern: a fresh pile, one helper call, then the flag.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                // The helper fills the pile passed to it. If it throws, EioInfoQueried stays false
                // and the next call rebuilds the pile.
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        /// <summary>
        /// Populate the list of SNMP-GET Oids to query in order to fetch info for the "Monitor" menu grid.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Every entry in bucketLevelOidsToQuery is tagged as a plain SNMP GET before being
            // added, so the toner, drum and maintenance OIDs read directly in this class are
            // included.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));

            // The duplex and disk total OIDs match the helpers called in DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryMonoDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorDimplexPageCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDiskTotalPageCountOids);
            // Reads the static paper tables, so it must run after the constructor has built them.
            // The KPaper constants pass the charge, simplex and duplex selectors through to the
            // helper.
            OidsListToQuery.AddRange(RetrieveOids.QuerySumMonoColorPaperSizeCountsOids(_comboPaperSizes, _monoPaperSizes, _colorPaperSizes,
                                    KPaperTotalCharge, KPaperSimplexUnit, KPaperSimplexCount, KPaperDuplexUnit, KPaperDuplexCount));

            // One call per cartridge position, with the same strings passed to
            // RetrieveCartridgeVerificationInfo in the toner pass.
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));

            // The EIO OIDs come last, matching the order of the Do*Queries passes.
            OidsListToQuery.AddRange(RetrieveOids.QueryEioInfoOids());
        }
    }
}
