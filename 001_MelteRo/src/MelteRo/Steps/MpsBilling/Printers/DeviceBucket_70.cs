/*
 * Collects page counts, toner data and maintenance-kit data for devices handled by DeviceBucket_70
 * by overriding three query hooks of SolvoZo. The constructor builds the paper-size table once,
 * and DoPageCountQueries reads it later. Each Do...Queries method checks its own ...Queried flag,
 * replaces its pile with a new Pile, fills a TrackedInfo record through inherited query helpers
 * and sets the flag at the end, so later calls reuse the first result. The toner and consumable
 * methods wrap their device queries in catch blocks, while the page-count method catches nothing.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using EapNetworkLib;
    using MelteRo;
    using MelteRo.Steps;
    using MelteRo.Steps.MpsBilling;
    using MelteRo.Steps.MpsBilling.Core;
    using MelteRo.Steps.MpsBilling.Protocols;
    using MelteRo.Steps.MpsBilling.Printers;
    using MelteRo.Steps.MpsBilling.Printers.Common;
    using System;
    using Core = MelteRo.Steps.MpsBilling.Core;
    using Protocols = MelteRo.Steps.MpsBilling.Protocols;

    /// <summary>
    /// Class to implement the backend logic for any device in the DeviceBucket_70 family of printers.
    /// </summary>
    public class DeviceBucket_70 : SolvoZo
    {
        /// <summary>
        /// Set only in the constructor from the 25 size definitions, and afterwards only read by
        /// DoPageCountQueries.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// Initializes a new instance of the DeviceBucket_70 class.
        /// </summary>
        public DeviceBucket_70(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {

            // The 25 entries go to BuildPaperSizeArray in the order written, together with
            // MonoPaperSizeOids and 6. The resulting table is the only paper-size input that
            // queryAllPaperSizePageCounts gets in this class.
            string[] kPaperSizeDefinitions = { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
                                               ApplianceDefs.kATTR_11X17_11, ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_8K_19,
                                               ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_A3_27, ApplianceDefs.kATTR_ISORA3_39,
                                               ApplianceDefs.kATTR_JISB5_45, ApplianceDefs.kATTR_JISB4_46, ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80,
                                               ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100,
                                               ApplianceDefs.kATTR_CUSTOM_101, ApplianceDefs.kATTR_TABLOID_EXTRA_120, ApplianceDefs.kATTR_LETTER_R_258, ApplianceDefs.kATTR_A4_R_282,
                                               ApplianceDefs.kATTR_UNKNOWN_32767 };

            this.paperSizes = BuildPaperSizeArray(kPaperSizeDefinitions, MonoPaperSizeOids, 6);

        }

        protected internal override void DoPageCountQueries()
        {
            // No call in this block is inside a try. A query exception therefore propagates,
            // PageCountsQueried stays false, and the next call rebuilds the pile from scratch.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The two calls that take pageCounts work on the record. The six calls from
                // queryAllPaperSizePageCounts onward take PageCountsPile itself.
                queryDiskTotalPageCount(pageCounts);

                queryMonoDimplexPageCounts(pageCounts);
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, this.paperSizes, false);
                queryMopyScanCounts(PageCountsPile);
                queryTotalCopyPrintedCount(PageCountsPile);
                queryCopyJobScanCount(PageCountsPile);
                queryDigitalSendCount(PageCountsPile);
                queryInFaxCounts(PageCountsPile);
                // The total record is appended only after the six pile-level queries return, so
                // anything they add to PageCountsPile comes before it.
                PageCountsPile.addElement(pageCounts);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // TonerInfosQueried is set at the end even when lookups fail, because each query call
            // below sits inside a catch.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                TrackedInfo tonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                bool haveToner = false;
                try
                {
                    haveToner = true;
                    // Each lookup has its own try, so an EapMpsBillingNoDataAddedException from
                    // one lookup does not stop the ones after it.
                    try
                    {
                        queryToner_Ink_Levels(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_TONER_LEVEL, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatManufactDate(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_DJ5500_LIGHT_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        QueryConsumableModelNumber(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatCartSerialNum(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT, "kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(tonerInfo, "1");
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
                    // If the result is null, reading resultsBin.Length throws. That failure, like
                    // any other in this block, lands in the general catch below and skips the
                    // alert decoding.
                    sbyte[] resultsBin = QueryBinaryObject(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "1.0", "kOID_CONSUMABLE_CURRENT_STATE1.0");
                    const sbyte ONE = (sbyte)MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kONE;
                    const sbyte TWO = (sbyte)MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kTWO;
                    // Built row for row in the same order as tonerControlPanelStatusElements. kONE
                    // with kCONFIGURABLE_LOW_MASK and kTWO with kLOW_MASK both pair with
                    // kALERT_LOW. kTWO with kOUT_MASK pairs with kALERT_OUT. All three rows target
                    // kTONERCONTROLPANELSTATE_ELEMENT.
                    sbyte[][] alertMasks = {
                        new sbyte[] {ONE, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kCONFIGURABLE_LOW_MASK},
                        new sbyte[] {TWO, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kLOW_MASK},
                        new sbyte[] {TWO, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOUT_MASK}
                    };
                    string[][] tonerControlPanelStatusElements = {
                        new string[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_LOW},
                        new string[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_LOW},
                        new string[] {ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_OUT}
                    };
                    // Alerts are decoded only when authenticateCartridge returns true for the byte
                    // array, checked with kZERO, kTHREE and kVALID_STATUS_MASK.
                    if (authenticateCartridge(tonerInfo, resultsBin, resultsBin.Length, SnmpDefs.kZERO, SnmpDefs.kTHREE,
                                              MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kVALID_STATUS_MASK))
                    {
                        decodeByteResults_AddTextInfoElement(tonerInfo, resultsBin, alertMasks, tonerControlPanelStatusElements);
                    }
                }
                catch (Exception)
                {
                }
                // The record is stored when haveToner is set, or when the decoding produced a
                // control-panel state element.
                if (haveToner || tonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerInfo);
                }
                TonerInfosQueried = true;
            }
        }
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();
                TrackedInfo consumableInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                // Both calls share one try. If the model-number lookup throws, the level query is
                // skipped and the maintenance-kit record is never added to ConsumablesPile.
                try
                {
                    // This record, created with kATTR_MAINT_COMBO, uses OID suffix 2, while the
                    // toner record uses suffix 1.
                    QueryConsumableModelNumber(consumableInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");
                    queryMaintenanceKitsCheckForNeg2(consumableInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");
                    ConsumablesPile.addElement(consumableInfo);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                // Set even when the try failed, so a device with no kit data is not queried again
                // and its ConsumablesPile stays empty.
                ConsumablesQueried = true;
            }
        }
    }
}
