/*
 * Collects billing data from one printer model over SNMP into two piles: page counts (print,
 * colour, scan, copy and fax counters) and toner information for the black, cyan, magenta and
 * yellow cartridges. Each of the two overridden methods builds its pile once and then sets a flag
 * on the base class, so repeated calls return without querying the device again. The SNMP access,
 * the element factories and the pile fields all come from SolvoZo; this class only chooses the
 * OIDs, the attribute keys and the order in which elements are added.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System;
    using MelteRo.Steps.MpsBilling.Printers.Common;
    using MelteRo.Steps.MpsBilling.Protocols;
    using MelteRo.Steps.MpsBilling.Core;
    using EapNetworkLib;

    /// <summary>
    /// Billing profile for one printer model. It fills the page-count and toner piles from SNMP
    /// queries, using the helpers inherited from SolvoZo.
    /// </summary>
    public class DeviceBucket_73
        : SolvoZo
    {
        /// <summary>
        /// Passes the credentials and address straight to SolvoZo, which holds the connection state
        /// used by every query below.
        /// </summary>
        public DeviceBucket_73(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Builds PageCountsPile in a fixed order: engine total, colour total, scanner flatbed,
        /// copier counts, copy flatbed, scan-to-folder flatbed, incoming fax, then outgoing fax.
        /// None of these calls is wrapped in a catch, so a failing query propagates to the caller
        /// and PageCountsQueried stays false, letting the next call start again with a new pile.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!(this.PageCountsQueried))
            {
                // Replaces any earlier pile, so a retry after an exception never keeps elements
                // from the failed attempt.
                this.PageCountsPile = new Pile();
                // The element is created with its print/all/total attributes first, filled by the
                // engine query, and only then added to the pile.
                var pageCounts = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                this.QueryEnginePageCount(pageCounts);
                this.PageCountsPile.addElement(pageCounts);
                pageCounts = this.CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                this.queryColorPageCount(pageCounts);
                this.PageCountsPile.addElement(pageCounts);
                // This helper creates, queries and adds the element itself; the last argument is
                // the OID constant's name, passed as text beside the OID value.
                this.queryIntegerObjectAndAddToPile(this.PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCANNER_FLATBED_PAGE_COUNT, "kOID_SCANNER_FLATBED_PAGE_COUNT");
                // Adds the copier counters straight to the shared pile, so their position falls
                // between the scanner total and the copy flatbed count.
                this.queryAllCopierCount(this.PageCountsPile);
                this.queryIntegerObjectAndAddToPile(this.PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOCOPY, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_COPIER_FLATBED_PAGE_COUNT, "kOID_COPIER_FLATBED_PAGE_COUNT");
                this.queryIntegerObjectAndAddToPile(this.PageCountsPile, ApplianceDefs.kATTR_SCAN, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOFOLDER, ApplianceDefs.kTOTALPAGECOUNT_ELEMENT, SnmpDefs.kOID_SCAN_FLATBED_PAGE_COUNT, "kOID_SCAN_FLATBED_PAGE_COUNT");
                this.queryInFaxCounts(this.PageCountsPile);
                this.queryOutFaxCounts(this.PageCountsPile);
                this.PageCountsQueried = true;
            }

            return;
        }

        /// <summary>
        /// Gathers level, model number and serial number for each of the four cartridges, then
        /// decodes each cartridge's state bytes into alert text. Every query has its own catch, so
        /// one missing value never stops the queries that follow it.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!(this.TonerInfosQueried))
            {
                // The four info objects are created up front because the state-decoding step
                // further down writes into the same objects after the per-colour queries have
                // finished.
                this.TonerInfoPile = new Pile();
                var blackInfo = this.CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var cyanInfo = this.CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var magentaInfo = this.CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var yellowInfo = this.CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
                var blackQueried = false;

                try
                {
                    // The flag is set before any query runs, so it stays true even when all three
                    // queries below fail.
                    blackQueried = true;

                    try
                    {
                        // Level and maximum level are read as a pair; if no data is added, the
                        // model and serial queries still run.
                        this.queryToner_Ink_Levels(blackInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The suffix is the supply index for this cartridge: black uses 1, cyan 2,
                        // magenta 3 and yellow 4, and the same numbering is used for the state
                        // OIDs below.
                        this.QueryConsumableModelNumber(blackInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Serial numbers use a colour-specific OID rather than the indexed
                        // supplies table.
                        this.queryConsumStatCartSerialNum(blackInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var cyanQueried = false;

                try
                {
                    // Same pattern as black, with supply index 2.
                    cyanQueried = true;

                    try
                    {
                        this.queryToner_Ink_Levels(cyanInfo, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.QueryConsumableModelNumber(cyanInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.queryConsumStatCartSerialNum(cyanInfo, SnmpDefs.kOID_CYAN_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_CYAN_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var magentaQueried = false;

                try
                {
                    // Same pattern as black, with supply index 3.
                    magentaQueried = true;

                    try
                    {
                        this.queryToner_Ink_Levels(magentaInfo, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.QueryConsumableModelNumber(magentaInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.queryConsumStatCartSerialNum(magentaInfo, SnmpDefs.kOID_MAGENTA_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_MAGENTA_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var yellowQueried = false;

                try
                {
                    // Same pattern as black, with supply index 4.
                    yellowQueried = true;

                    try
                    {
                        this.queryToner_Ink_Levels(yellowInfo, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.QueryConsumableModelNumber(yellowInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "4", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP4");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        this.queryConsumStatCartSerialNum(yellowInfo, SnmpDefs.kOID_YELLOW_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_YELLOW_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // All four state reads happen before any decoding, so an exception from any one of
                // them skips the decoding for every colour. An exception while decoding black
                // likewise skips cyan, magenta and yellow. The catch swallows any exception type,
                // not only the no-data one.
                try
                {
                    // The suffix is the supply index followed by ".0", for example "1.0" for
                    // black.
                    var blackState = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    var cyanState = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    var magentaState = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "3.0", "kOID_CONSUMABLE_CURRENT_STATE3.0");
                    var yellowState = this.QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "4.0", "kOID_CONSUMABLE_CURRENT_STATE4.0");
                    // Each row holds kTWO and one mask, for low, out and past-out in that order.
                    // The rows line up by index with alertTexts.
                    var alertMasks = new sbyte[][] { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kPASTOUT_MASK } };
                    // The third text row repeats the out alert, so the past-out mask and the out
                    // mask produce the same control-panel text.
                    var alertTexts = new String[][] { new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_LOW }, new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT }, new String[] { ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, SnmpDefs.kALERT_OUT } };

                    // The state bytes are decoded only when authenticateCartridge returns true.
                    // Reading Length on a null result would throw here, and the catch below would
                    // absorb it.
                    if (this.authenticateCartridge(blackInfo, blackState, blackState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(blackInfo, blackState, alertMasks, alertTexts);
                    }

                    if (this.authenticateCartridge(cyanInfo, cyanState, cyanState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(cyanInfo, cyanState, alertMasks, alertTexts);
                    }

                    if (this.authenticateCartridge(magentaInfo, magentaState, magentaState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(magentaInfo, magentaState, alertMasks, alertTexts);
                    }

                    if (this.authenticateCartridge(yellowInfo, yellowState, yellowState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK))
                    {
                        this.decodeByteResults_AddTextInfoElement(yellowInfo, yellowState, alertMasks, alertTexts);
                    }
                }
                catch (Exception)
                {
                }

                // The cartridges are added in black, cyan, magenta, yellow order. Because each
                // flag was set before its queries ran, the first branch is taken and the info is
                // added with whatever elements it holds, even if it holds none.
                if (blackQueried)
                {
                    this.TonerInfoPile.addElement(blackInfo);
                }
                else if (blackInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(blackInfo);
                }

                if (cyanQueried)
                {
                    this.TonerInfoPile.addElement(cyanInfo);
                }
                else if (cyanInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(cyanInfo);
                }

                if (magentaQueried)
                {
                    this.TonerInfoPile.addElement(magentaInfo);
                }
                else if (magentaInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(magentaInfo);
                }

                if (yellowQueried)
                {
                    this.TonerInfoPile.addElement(yellowInfo);
                }
                else if (yellowInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    this.TonerInfoPile.addElement(yellowInfo);
                }

                // The flag is set even when every query failed, so later calls keep this pile and
                // do not query the device again.
                this.TonerInfosQueried = true;
            }

            return;
        }

    }
}
