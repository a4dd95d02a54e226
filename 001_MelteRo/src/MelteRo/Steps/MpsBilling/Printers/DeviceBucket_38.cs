/*
 * Collects billing data for one device model through helpers inherited from its base class. The
 * constructor fixes which paper sizes are counted and adds the toner trap-table OIDs to the query
 * list. DoPageCountQueries and DoTonerInfoQueries each build a fresh Pile once and are guarded by
 * a queried flag. Toner info gathers the level, cartridge date, model, serial, verification, trap
 * alerts and authentication state into one black-toner element, and a query that finds no data is
 * tolerated step by step.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System;
    using System.Collections;
    using Core;
    using Protocols;
    using EapNetworkLib;
    using Common;

    public class DeviceBucket_38 : SolvoZo
    {
        private readonly string[][] paperSizes;

        public DeviceBucket_38(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Entries are handed to BuildPaperSizeArray in this order, so adding or removing a
            // size changes which per-size counters DoPageCountQueries asks for.
            var supportedPaperSizes = new[]
            {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB4_46,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_JPOSTS_71,
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_A6_24,
                ApplianceDefs.kATTR_JISB6_44,
                ApplianceDefs.kATTR_16K_195X270_34,
                ApplianceDefs.kATTR_16K_184X260_89,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_55X85_15,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };
            paperSizes = BuildPaperSizeArray(supportedPaperSizes, MonoPaperSizeOids, 6);

            // Appends the toner trap-table OID set to OidsListToQuery; DoTonerInfoQueries later
            // calls queryTrapTable_Toner.
            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            // The flag is set only after every query returns. None of these helpers sit in a try
            // block, so an exception leaves the flag false and the next call rebuilds
            // PageCountsPile from scratch.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(pileElement);
                // Receives the pile itself rather than the totals element, so any per-size
                // elements it adds land ahead of the totals element appended below.
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                queryMonoDimplexPageCounts(pileElement);

                PageCountsPile.addElement(pileElement);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Each step has its own try block, so an EapMpsBillingNoDataAddedException skips only
            // that field and later queries still run. Other exception types escape and leave
            // TonerInfosQueried false.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();

                var pileElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                try
                {
                    queryToner_Ink_Levels(pileElement, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {

                    queryConsumStatManufactDate(pileElement, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");

                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {

                    queryConsumStatCartSerialNum(pileElement, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // The slot "1" matches the "1" suffix on the supply-description OID above, so
                    // every field refers to the same single black cartridge.
                    RetrieveCartridgeVerificationInfo(pileElement, "1");
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // queryTrapTable_Toner takes a table that maps a slot key to a list of
                    // elements. Here the only key is "1", holding the one black-toner element.
                    var consumableInfoSlotTable = Hashtable.Synchronized(new Hashtable());
                    var consumableInfoSlotArray = ArrayList.Synchronized(new ArrayList(1));
                    consumableInfoSlotArray.Add(pileElement);
                    consumableInfoSlotTable["1"] = consumableInfoSlotArray;

                    queryTrapTable_Toner(consumableInfoSlotTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // Unlike the blocks above, this block catches every exception, so a failed
                    // binary read or a failed authentication does not stop the element from being
                    // stored.
                    var currentState = QueryBinaryObject(SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    authenticateCartridge(pileElement, currentState, currentState.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE, SnmpDefs.kVALID_STATUS_MASK);
                }
                catch (Exception) { }

                if (TonerInfoPile != null)
                {
                    TonerInfoPile.addElement(pileElement);
                }
                else if (pileElement.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(pileElement);
                }

                TonerInfosQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
