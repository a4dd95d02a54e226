/*
 * Collects billing data for a model that reports copy, scan, send and fax counters and two
 * maintenance supplies, using the base class's query helpers. The constructor builds the
 * paper-size table, including rotated and large formats, and registers the toner trap-table OIDs.
 * Each Do…Queries method fills its own Pile once behind a queried flag. The toner pass pauses
 * first, then fills one black-toner element from SNMP queries, and a query that finds no data is
 * tolerated. Consumables hold one element per supply slot, and EIO info is delegated whole to
 * queryEioInfo.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using System;
    using System.Collections;
    using Core;
    using Protocols;
    using EapNetworkLib;
    using Common;
    using System.Collections.Generic;

    public class DeviceBucket_39 : SolvoZo
    {
        private readonly string[][] paperSizes;

        public DeviceBucket_39(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // This list differs from the smaller models by adding rotated letter and A4 plus
            // larger sheets; order is preserved into BuildPaperSizeArray.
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
                ApplianceDefs.kATTR_JPOSTD_72,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_8K_19,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_LETTER_R_258,
                ApplianceDefs.kATTR_A4_R_282,
                ApplianceDefs.kATTR_A6_24,
                ApplianceDefs.kATTR_JISB6_44,
                ApplianceDefs.kATTR_85X13_10,
                ApplianceDefs.kATTR_55X85_15,
                ApplianceDefs.kATTR_TABLOID_EXTRA_120,
                ApplianceDefs.kATTR_ISORA3_39,
                ApplianceDefs.kATTR_11X17_11,
                ApplianceDefs.kATTR_A3_27,
                ApplianceDefs.kATTR_UNKNOWN_32767
            };
            paperSizes = BuildPaperSizeArray(supportedPaperSizes, MonoPaperSizeOids, 6);

            PopulateListWithSnmpTableGetOids();
        }

        protected internal override void DoPageCountQueries()
        {
            // The page-count helpers have no try blocks, so any exception leaves PageCountsQueried
            // false and a later call starts again with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var pileElement = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                queryDiskTotalPageCount(pileElement);
                // Mono and duplex counts go into the totals element, while the paper-size, copy,
                // scan, digital-send and fax helpers below are given the pile. Whatever they add
                // therefore precedes the totals element appended last.
                queryMonoDimplexPageCounts(pileElement);
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);

                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);

                PageCountsPile.addElement(pileElement);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                // Blocks before the pile is created, so every toner call runs with the wait
                // already done; the pause applies only on the first call, because later calls skip
                // this block once the flag is set.
                ThreadManager.Sleep(15000, "phase=item execution, step=wait for wakeup during usage toner info collection");
                TonerInfoPile = new Pile();

                var pileElement = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                // Each query has its own try block, so an EapMpsBillingNoDataAddedException skips
                // only that field. Other exception types propagate and leave TonerInfosQueried
                // false.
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
                    RetrieveCartridgeVerificationInfo(pileElement, "1");
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // A single slot key "1" maps to a one-item list holding the black element,
                    // matching the "1" suffix used on the other slot-specific OIDs.
                    var consumableInfoSlotTable = Hashtable.Synchronized(new Hashtable());
                    var consumableInfoSlotArray = ArrayList.Synchronized(new ArrayList(1));
                    consumableInfoSlotArray.Add(pileElement);
                    consumableInfoSlotTable["1"] = consumableInfoSlotArray;

                    queryTrapTable_Toner(consumableInfoSlotTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    // This block catches every exception, so a failed binary read or
                    // authentication never prevents the element from being stored below.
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
        }   // doTonerInfoQueries

        protected internal override void DoConsumableQueries()
        {
            // The supply slots "2" and "3" follow the black cartridge's slot "1". Each slot is
            // handled independently, so one failing slot does not block the other.
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                TrackedInfo pileElement;

                try
                {
                    // Creating the element inside the try means it is added to ConsumablesPile
                    // only if both the model-number and level queries return without
                    // EapMpsBillingNoDataAddedException.
                    pileElement = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryMaintenanceKitsCheckForNeg2(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                    ConsumablesPile.addElement(pileElement);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                try
                {
                    pileElement = CreateConsumable(ApplianceDefs.kATTR_DOC_FEEDER_KIT);
                    QueryConsumableModelNumber(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "3", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP3");
                    queryMaintenanceKitsCheckForNeg2(pileElement, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "3", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "3", "kOID_PRTMARKERSUPPLIESLEVEL3", "kOID_PRTMARKERSUPPLIESMAXCAPACITY3");
                    ConsumablesPile.addElement(pileElement);
                }
                catch (EapMpsBillingNoDataAddedException) { }

                ConsumablesQueried = true;
            }
        }   // doConsumableQueries

        protected internal override void DoEioInfoQueries()
        {
            // The whole EIO query is delegated to queryEioInfo, which receives the fresh pile
            // directly. The flag is set only if that call returns.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();
                queryEioInfo(EioInfoPile);
                EioInfoQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }
}
