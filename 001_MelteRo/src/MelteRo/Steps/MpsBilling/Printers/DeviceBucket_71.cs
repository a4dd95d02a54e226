/*
 * Collects page counts, toner data and maintenance-kit data for devices handled by DeviceBucket_71
 * by overriding three query hooks of SolvoZo. The constructor builds a 21-entry paper-size table,
 * which DoPageCountQueries passes to queryAllPaperSizePageCounts. The page-count and toner methods
 * follow a once-only pattern: each checks its ...Queried flag, replaces its pile with a new Pile,
 * fills one TrackedInfo through inherited query helpers and sets the flag at the end. The
 * consumable method gathers model, level and alert data for a single maintenance-kit record, with
 * each stage in its own try.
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
    /// Class to implement the DeviceBucket_71 logic.
    /// </summary>
    public class DeviceBucket_71 : SolvoZo
    {
        /// <summary>
        /// Built once in the constructor and afterwards only read by DoPageCountQueries.
        /// </summary>
        private readonly string[][] paperSizes;

        /// <summary>
        /// Initializes a new instance of the DeviceBucket_71 class.
        /// </summary>
        public DeviceBucket_71(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {

            // The 21 entries go to BuildPaperSizeArray in the order written, together with
            // MonoPaperSizeOids and 6. Compared with DeviceBucket_70, this set adds sizes such as
            // kATTR_A6_24 and kATTR_16K_184X260_89 and drops kATTR_11X17_11 and kATTR_A3_27.
            string[] kSizeDefinitions = { ApplianceDefs.kATTR_EXEC_1, ApplianceDefs.kATTR_LETTER_2, ApplianceDefs.kATTR_LEGAL_3, ApplianceDefs.kATTR_85X13_10,
                                          ApplianceDefs.kATTR_55X85_15, ApplianceDefs.kATTR_16K_17, ApplianceDefs.kATTR_JEXEC_18, ApplianceDefs.kATTR_A6_24,
                                          ApplianceDefs.kATTR_A5_25, ApplianceDefs.kATTR_A4_26, ApplianceDefs.kATTR_16K_195X270_34, ApplianceDefs.kATTR_JISB5_45,
                                          ApplianceDefs.kATTR_JPOSTD_72, ApplianceDefs.kATTR_MONARCH_80, ApplianceDefs.kATTR_COM10_81, ApplianceDefs.kATTR_16K_184X260_89,
                                          ApplianceDefs.kATTR_INTDL_90, ApplianceDefs.kATTR_INTC5_91, ApplianceDefs.kATTR_INTB5_100, ApplianceDefs.kATTR_CUSTOM_101,
                                          ApplianceDefs.kATTR_UNKNOWN_32767 };

            this.paperSizes = BuildPaperSizeArray(kSizeDefinitions, MonoPaperSizeOids, 6);

        }

        /// <summary>
        /// To capture total meter instrument values and values for individual paper sizes
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // No call below is inside a try. A query exception propagates, PageCountsQueried stays
            // false, and the next call rebuilds the pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The first two calls work on the pageCounts record. queryAllPaperSizePageCounts
                // takes PageCountsPile itself, with kATTR_ALL and false. The record is appended
                // only after it returns, so anything it adds comes first.
                queryDiskTotalPageCount(pageCounts);
                queryMonoDimplexPageCounts(pageCounts);
                queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, this.paperSizes, false);

                PageCountsPile.addElement(pageCounts);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        ///  To collect toner information on the device
        /// </summary>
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
                    // one lookup lets the following lookups still run. The outer catch for the
                    // same exception type wraps them all.
                    try
                    {
                        queryToner_Ink_Levels(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_TONER_LEVEL, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryConsumStatManufactDate(tonerInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // Suffix 1 is appended to the description OID and repeated in the label
                        // string. RetrieveCartridgeVerificationInfo below receives the same "1".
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
                // Get low/out alerts from consumable state
                try
                {
                    // If the result is null, reading resultsBin.Length throws. That failure, like
                    // any other in this block, lands in the general catch and skips the alert
                    // decoding.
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
                // The toner record is stored when haveToner is set, or when the decoding produced
                // a control-panel state element.
                if (haveToner || tonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                {
                    TonerInfoPile.addElement(tonerInfo);
                }
                TonerInfosQueried = true;
            }
        }
        /// <summary>
        ///  To collect consumables information on the device
        /// </summary>
        protected internal override void DoConsumableQueries()
        {
            if (!ConsumablesQueried)
            {
                ConsumablesPile = new Pile();

                // Has only two rows, both using kTWO. kLOW_MASK pairs with kALERT_LOW and
                // kOUT_MASK with kALERT_OUT, matched by position with elementNames under
                // kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT. Unlike the toner table, there is no
                // configurable-low row.
                sbyte[][] alertMasks = { new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kLOW_MASK }, new sbyte[] { (sbyte)SnmpDefs.kTWO, SnmpDefs.kOUT_MASK } };
                string[][] elementNames = { new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_LOW }, new string[] { ApplianceDefs.kMAINTENANCEKIT_CONTROLPANELSTATE_ELEMENT, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kALERT_OUT } };

                // Set by whichever of the two stages below completes, so the record is kept if
                // either stage succeeds.
                bool haveConsumable = false;
                TrackedInfo consumableInfo = CreateConsumable(ApplianceDefs.kATTR_MAINT_COMBO);
                // This stage catches any exception, not only EapMpsBillingNoDataAddedException. If
                // the model-number call throws, the level query is skipped and this stage leaves
                // haveConsumable unchanged.
                try
                {
                    QueryConsumableModelNumber(consumableInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "2", ApplianceDefs.kCONSUMABLE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP2");

                    queryMaintenanceKitsCheckForNeg2(consumableInfo, MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESLEVEL + "2", MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_PRTMARKERSUPPLIESMAXCAPACITY + "2", "kOID_PRTMARKERSUPPLIESLEVEL2", "kOID_PRTMARKERSUPPLIESMAXCAPACITY2");

                    haveConsumable = true;
                }
                catch (Exception)
                {
                }
                try
                {
                    // Uses suffix 2.0 where the toner path uses 1.0. The result is decoded
                    // straight into consumableInfo, with no authenticateCartridge check first.
                    sbyte[] hexAlertBinary2 = QueryBinaryObject(MelteRo.Steps.MpsBilling.Protocols.SnmpDefs.kOID_CONSUMABLE_CURRENT_STATE + "2.0", "kOID_CONSUMABLE_CURRENT_STATE2.0");
                    decodeByteResults_AddTextInfoElement(consumableInfo, hexAlertBinary2, alertMasks, elementNames);
                    haveConsumable = true;
                }
                catch (Exception)
                {
                }

                // If neither stage completed, ConsumablesPile is left empty instead of holding a
                // record with no data.
                if (haveConsumable)
                {
                    ConsumablesPile.addElement(consumableInfo);
                }
            }
        }
    }
}
