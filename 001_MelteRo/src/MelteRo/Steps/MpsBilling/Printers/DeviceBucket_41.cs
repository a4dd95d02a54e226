/*
 * Collects page counts, black toner data and one combined maintenance consumable for a mono device
 * model built on SolvoZo, storing each group in its own Pile. The constructor builds a mono
 * paper-size table and adds the toner trap-table OIDs to OidsListToQuery. Toner collection reads
 * level, manufacture date, model, serial and verification data, then checks toner alerts through a
 * one-entry table keyed by supply row "1". Each toner and consumable read is wrapped so that a
 * NoDataAdded failure leaves only that field unset.
 */
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System.Collections;
using System.Collections.Generic;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Driver for a mono SolvoZo model; every query group runs at most once, controlled by its
    /// Queried flag.
    /// </summary>
    public class DeviceBucket_41 : SolvoZo
    {
        /// <summary>
        /// Mono paper-size table, passed to queryAllPaperSizePageCounts under the all-colour
        /// attribute.
        /// </summary>
        private readonly string[][] paperSizes;

        public DeviceBucket_41(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
            string[] paperSizeNames = new[] {
                    ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
                    ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18,
                    ApplianceDefs.kATTR_8K_19, ApplianceDefs.kATTR_A5_25,
                    ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39,
                    ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72,
                    ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81,
                    ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100,
                    ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258,
                    ApplianceDefs.kATTR_A4_R_282, ApplianceDefs.kATTR_UNKNOWN_32767 };
            paperSizes = DeviceTemplate.BuildPaperSizeArray(paperSizeNames, MonoPaperSizeOids, 6);
            // The constructor adds the trap-table OIDs, so they are in OidsListToQuery before any
            // query method runs on this instance.
            PopulateListWithSnmpTableGetOids();
        }
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                
                PageCountsPile = new Pile();
                // This entry collects the disk total and the duplex counts, and is added to the
                // pile last, after the paper-size, copy, scan, send and fax entries.
                TrackedInfo trackedInfo = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDiskTotalPageCount(trackedInfo);
                queryMonoDimplexPageCounts(trackedInfo);
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);
                PageCountsPile.addElement(trackedInfo);
                PageCountsQueried = true;
            }
        }
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo trackedInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool elementAdded = false;
                try
                {
                    // Set before the reads so the black entry is kept even when every read fails.
                    elementAdded = true;
                    try
                    {
                        // Each field has its own try, so one missing OID doesn't block the reads
                        // after it.
                        queryToner_Ink_Levels(trackedInfo, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(trackedInfo, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(trackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatCartSerialNum(trackedInfo, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(trackedInfo, "1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    // The trap table maps supply row "1" to a list holding this same entry, the
                    // row used for the description suffix above, and is built with synchronized
                    // wrappers.
                    Hashtable trapTable = Hashtable.Synchronized(new Hashtable());
                    ArrayList arrayList = ArrayList.Synchronized(new ArrayList(1));
                    arrayList.Add(trackedInfo);
                    trapTable["1"] = arrayList;
                    // Checks the toner-low and toner-out alert codes against the table built
                    // above.
                    queryTrapTable_Toner(trapTable, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                if (elementAdded)
                {
                    TonerInfoPile.addElement(trackedInfo);
                }
                else if (trackedInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(trackedInfo);
                }
                // Set even when reads fail, so a later call doesn't query the toner again.
                TonerInfosQueried = true;
            }
        }
        protected internal override void DoConsumableQueries()
        {
            
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();
                // One combined maintenance entry from supply row 2; a NoDataAdded exception from
                // either read skips addElement, so a partly read entry is dropped.
                TrackedInfo trackedInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                try
                {
                    
                    QueryConsumableModelNumber(trackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryMaintenanceKitsCheckForNeg2(trackedInfo, SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                    
                    ConsumablesPile.addElement(trackedInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                // Set whether or not the entry was added, so a failed maintenance read isn't
                // retried on the next call.
                ConsumablesQueried = true;
            }
        }
        /// <summary>
        /// Appends the toner trap-table OIDs; it is called only from the constructor, so each
        /// instance adds them once.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {

            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }
    }

}
