/*
 * Gathers page counts and per-colour toner data for a four-colour device by overriding two query
 * steps of SolvoZo. Each step is guarded by a queried flag, so it fills its Pile once per
 * instance. Page counts yield two TrackedInfo records: all-print totals from the engine and duplex
 * queries, and colour totals from the colour query. Toner data yields up to four records, for
 * black, cyan, magenta and yellow, built from level, manufacture date, model and serial queries
 * plus a per-colour status byte block that is authenticated and then decoded. The static OID array
 * lists the same OIDs these steps read, and a private method loads it into OidsListToQuery.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Core;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Relies on SolvoZo for every query helper, flag and Pile used below; this class supplies only
    /// which OIDs are read for this device and in what order.
    /// </summary>
    public class DeviceBucket_79 : SolvoZo
    {
        /// <summary>
        /// Declared with new, so it hides an inherited member of the same name, and code in this
        /// class such as PopulateListWithSnmpGetOids reads this array. Entries come in blocks of
        /// five per colour in the order black, cyan, magenta, yellow: level, max level, manufacture
        /// date, supplies description with suffix 1 to 4, and serial. The four consumable current
        /// state OIDs with suffixes 1.0 to 4.0 follow, matching exactly what DoTonerInfoQueries
        /// reads.
        /// </summary>
        new static readonly string[] bucketLevelOidsToQuery = new[]
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
            $"{SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP}1",
            SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
            $"{SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP}2",
            SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
            $"{SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP}3",
            SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,

            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
            $"{SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP}4",
            SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,

            $"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}1.0",
            $"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}2.0",
            $"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}3.0",
            $"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}4.0",
        };

        public DeviceBucket_79(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {            
        }

        protected internal override void DoPageCountQueries()
        {
            // Runs once per instance: after PageCountsQueried is set at the end, later calls do
            // nothing and keep the existing PageCountsPile. If a query throws before the end, the
            // flag stays false, and the next call starts over with a fresh Pile.
            if (PageCountsQueried == false)
            {
                PageCountsPile = new Pile();

                // First record is print, all, total; both the engine and the duplex count queries
                // write into it before it is added to the Pile.
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                                          ApplianceDefs.kATTR_ALL,
                                                          ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pageCounts);
                queryDuplexPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);

                // The variable is reused for a second, separate record (print, colour, total)
                // filled only by the colour query; the first record was already added, so
                // reassigning does not lose it.
                pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT,
                                              ApplianceDefs.kATTR_COLOR,
                                              ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);

                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Same once-per-instance guard as the page counts; TonerInfosQueried is set only after
            // all four records have been considered for the Pile.
            if (TonerInfosQueried == false)
            {
                TonerInfoPile = new Pile();
                // one-time per instance create of tracked infos.
                TrackedInfo blackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                // these start out as 'false' then as data is queried, are set to 'true' if successfull.
                var blackCartridge = false;

                // -----      BLACK CARTRIDGE DATA       -----
                try
                {
                    // Each colour runs four independent tries that catch only
                    // EapMpsBillingNoDataAddedException, so a missing value skips just that item
                    // and the next query still runs. Any other exception type leaves the method
                    // before TonerInfosQueried is set. Only this level query decides the colour's
                    // flag; date, model and serial results do not.
                    queryToner_Ink_Levels(blackInfo,
                        SnmpDefs.kOID_BLACK_TONER_LEVEL,
                        SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    blackCartridge = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // black cartridge - manufactures date
                try
                {
                    queryConsumStatManufactDate(blackInfo,
                        SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_BLACK_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // black cartridge - model number. 
                try
                {
                    // The model number OID is the supplies description base with the colour's
                    // index appended (1 black, 2 cyan, 3 magenta, 4 yellow), the same suffixes
                    // listed in bucketLevelOidsToQuery. The last argument is the constant's name
                    // as text.
                    QueryConsumableModelNumber(blackInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"1",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // black cartridge - serial number
                try
                {
                    queryConsumStatCartSerialNum(blackInfo,
                        SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // -----      CYAN CARTRIDGE DATA       -----
                var cyanCartridge = false;

                // cyan cartridge - used % 
                try
                {
                    queryToner_Ink_Levels(cyanInfo,
                        SnmpDefs.kOID_CYAN_TONER_LEVEL,
                        SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    cyanCartridge = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // cyan cartridge - manufactures date
                try
                {
                    queryConsumStatManufactDate(cyanInfo,
                        SnmpDefs.kOID_CYAN_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_CYAN_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // cyan cartridge - model number. 
                try
                {
                    QueryConsumableModelNumber(cyanInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"2",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP2");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // cyan cartridge - serial number
                try
                {
                    queryConsumStatCartSerialNum(cyanInfo,
                        SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_CYAN_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // -----      MAGENTA CARTRIDGE DATA       -----
                var magentaCartridge = false;

                // magenta cartridge - used % 
                try
                {
                    queryToner_Ink_Levels(magentaInfo,
                        SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
                        SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    magentaCartridge = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // magenta cartridge - manufactures date
                try
                {
                    queryConsumStatManufactDate(magentaInfo,
                        SnmpDefs.kOID_MAGENTA_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_MAGENTA_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // magenta cartridge - model number. 
                try
                {
                    QueryConsumableModelNumber(magentaInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"3",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP3");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // magenta cartridge - serial number
                try
                {
                    queryConsumStatCartSerialNum(magentaInfo,
                        SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_MAGENTA_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // -----      YELLOW CARTRIDGE DATA       -----
                var yellowCartridge = false;

                // yellow cartridge - used % 
                try
                {
                    queryToner_Ink_Levels(yellowInfo,
                        SnmpDefs.kOID_YELLOW_TONER_LEVEL,
                        SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    yellowCartridge = true;
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // yellow cartridge - manufactures date
                try
                {
                    queryConsumStatManufactDate(yellowInfo,
                        SnmpDefs.kOID_YELLOW_CART_MANUFACTURE_DATE,
                        ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT,
                        "kOID_YELLOW_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // yellow cartridge - model number. 
                try
                {
                    QueryConsumableModelNumber(yellowInfo,
                        SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP+"4",
                        ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT,
                        "kOID_PRTMARKERSUPPLIESDESCRIP4");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // yellow cartridge - serial number
                try
                {
                    queryConsumStatCartSerialNum(yellowInfo,
                        SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER,
                        ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,
                        "kOID_YELLOW_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // data from all four cartridges
                try
                {
                    // All four status byte blocks are fetched before any is decoded, and the whole
                    // section sits in one catch-all try. If any of the four queries throws, no
                    // colour gets decoded state, while level, date, model and serial data
                    // collected above are kept. A failure while handling magenta also skips
                    // yellow, since the colours are processed in sequence inside the same try.
                    var blackRawByteArray =
                        QueryBinaryObject($"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}1.0",
                                          "kOID_CONSUMABLE_CURRENT_STATE1.0");

                    var cyanRawByteArray =
                        QueryBinaryObject($"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}2.0",
                                          "kOID_CONSUMABLE_CURRENT_STATE2.0");

                    var magentaRawByteArray =
                        QueryBinaryObject($"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}3.0",
                                          "kOID_CONSUMABLE_CURRENT_STATE3.0");

                    var yellowRawByteArray =
                        QueryBinaryObject($"{SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE}4.0",
                                          "kOID_CONSUMABLE_CURRENT_STATE4.0");

                    // Each mask row holds a value cast to sbyte and a mask. The first row uses
                    // kONE with the configurable-low mask; the other three use kTWO with the low,
                    // out and past-out masks. Both this table and frontValues have four rows in
                    // the same order, so row i of one lines up with row i of the other.
                    var frontMasks = new[]
                    {
                        new[]
                        {
                            (sbyte) SnmpDefs.kONE, SnmpDefs.kCONFIGURABLE_LOW_MASK
                        },
                        new[]
                        {
                            (sbyte) SnmpDefs.kTWO, SnmpDefs.kLOW_MASK
                        },
                        new[]
                        {
                            (sbyte) SnmpDefs.kTWO, SnmpDefs.kOUT_MASK
                        },
                        new[]
                        {
                            (sbyte) SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK
                        },
                    };

                    // Every row names the same control panel state element. The two low masks both
                    // map to kALERT_LOW, and the out and past-out masks both map to kALERT_OUT.
                    // Keep the two tables the same length and order when adding a state.
                    var frontValues = new[]
                    {
                        new[]
                        {
                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW,
                        },
                        new[]
                        {
                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW
                        },
                        new[]
                        {
                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT
                        },
                        new[]
                        {
                            ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT
                        },
                    };

                    // Decoding runs only for a colour whose block passes authenticateCartridge,
                    // called with the full array length, kZERO, kTHREE and kVALID_STATUS_MASK. A
                    // colour that fails gets no control panel state, but the other colours are
                    // still checked. The same mask and value tables serve all four colours.
                    if (authenticateCartridge(blackInfo,
                                              blackRawByteArray, blackRawByteArray.Length,
                                              SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(blackInfo,
                                                             blackRawByteArray, frontMasks,
                                                             frontValues);
                    }

                    if (authenticateCartridge(cyanInfo,
                                              cyanRawByteArray, cyanRawByteArray.Length,
                                              SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(cyanInfo,
                                                             cyanRawByteArray, frontMasks,
                                                             frontValues);
                    }

                    if (authenticateCartridge(magentaInfo,
                                              magentaRawByteArray, magentaRawByteArray.Length,
                                              SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(magentaInfo,
                                                             magentaRawByteArray, frontMasks,
                                                             frontValues);
                    }

                    if (authenticateCartridge(yellowInfo,
                                              yellowRawByteArray, yellowRawByteArray.Length,
                                              SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(yellowInfo,
                                                             yellowRawByteArray, frontMasks,
                                                             frontValues);
                    }
                }
                catch (Exception)
                {
                }

                // A colour's record is added if its level query succeeded or, failing that, if
                // decoding left a control panel state element on it. A colour with neither is left
                // out, even if its date, model or serial were found. Example: if cyan's level
                // query throws no-data but decoding added the state element, cyan is still added.
                // Records go into the Pile in black, cyan, magenta, yellow order.
                if (blackCartridge)
                    TonerInfoPile.addElement(blackInfo);
                else if (blackInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(blackInfo);

                if (cyanCartridge)
                    TonerInfoPile.addElement(cyanInfo);
                else if (cyanInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(cyanInfo);

                if (magentaCartridge)
                    TonerInfoPile.addElement(magentaInfo);
                else if (magentaInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(magentaInfo);

                if (yellowCartridge)
                    TonerInfoPile.addElement(yellowInfo);
                else if (yellowInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    TonerInfoPile.addElement(yellowInfo);

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Builds the OID request list. It appends the bucket OIDs wrapped as SnmpGet operations,
        /// then the engine, duplex and colour page count OID lists from RetrieveOids, which are the
        /// same three page count queries DoPageCountQueries runs.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryColorPageCountOids);
        }
    }
}
