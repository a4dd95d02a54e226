/*
 * Several device-specific classes built on SolvoZo, each choosing which page-count, toner and EIO
 * queries run for one kind of device and how the results are grouped into piles. Every
 * Do...Queries override is guarded by its own Queried flag and sets that flag only after its work
 * finishes. Each one starts a fresh Pile, creates TrackedInfo records through base helpers, lets
 * base query methods fill them, then adds the records to the pile. In the toner queries, each "no
 * data" failure is caught around its own query, so one missing value does not stop the remaining
 * queries. DeviceBucket_12 builds its paper-size table and extends OidsListToQuery in its
 * constructor, before any query can run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using EapNetworkLib;
using static EapNetworkLib.EapLog;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;
using MelteRo.Steps.MpsBilling.Printers.Common;

namespace MelteRo.Steps.MpsBilling.Printers
{
    //============================================================================
    //============================================================================
    /*
     * This device supports a duplex page count.
     * It queries a Date element, and a TimeOfDay element.
     *     NO
     * It reads NVRAM values.
     *     NO
     */
    public class DeviceBucket_1 : SolvoZo
    {
        //====================================================================
        public DeviceBucket_1(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        #region base overrides
        //====================================================================
        //====================================================================
        protected internal override void DoPageCountQueries()
        {
            // Repeat calls do nothing once the flag is set. The flag is set only at the end, so an
            // exception from a query leaves it false and the next call starts again.
            if (!PageCountsQueried)
            {

                // A new pile replaces any earlier one, so entries from an attempt that threw
                // partway are not kept.
                PageCountsPile = new Pile();
                // This single record carries both the engine count and the duplex count.
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pageCounts);
                // The duplex count goes into the same record as the engine count, not into a
                // separate pile entry.
                queryDuplexPageCount(pageCounts);
                
                // The record enters the pile only after both queries have returned. If either one
                // throws, nothing is added.
                PageCountsPile.addElement(pageCounts);

                PageCountsQueried = true;
            }
        }

        #endregion
    }

    //============================================================================
    //============================================================================
    public class DeviceBucket_10 : SolvoZo
    {
        //====================================================================
        public DeviceBucket_10(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        #region base overrides

        //====================================================================
        //====================================================================
        protected internal override void DoPageCountQueries()
        {
            // Same run-once guard as the other buckets: the flag is set only after both records
            // are in the pile.
            if (!PageCountsQueried)
            {

                PageCountsPile = new Pile();

                // The all/total record is filled by queryDeskJetPageCount rather than the
                // engine-count query used by the sibling buckets.
                TrackedInfo pileGrayLevel = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(pileGrayLevel);
                PageCountsPile.addElement(pileGrayLevel);

                // A second record, with the color attribute, holds the color count. The pile ends
                // up with two entries: total first, then color.
                TrackedInfo pileColorLevel = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_COLOR, ApplianceDefs.kATTR_TOTAL);
                queryColorPageCount(pileColorLevel);
                PageCountsPile.addElement(pileColorLevel);

                PageCountsQueried = true;
            }
        }

        #endregion
    }

    //============================================================================
    //============================================================================
    public class DeviceBucket_11 : SolvoZo
    {
        //====================================================================
        public DeviceBucket_11(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        #region base overrides

        //====================================================================
        //====================================================================
        protected internal override void DoPageCountQueries()
        {
            // Same run-once guard. This device reports only one page-count record.
            if (!PageCountsQueried)
            {

                PageCountsPile = new Pile();

                // Only the engine total is queried for this record.
                TrackedInfo pileGrayLevel = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pileGrayLevel);
                PageCountsPile.addElement(pileGrayLevel);

                PageCountsQueried = true;
            }
        }

        //====================================================================
        //====================================================================
        #region Protected_members

        protected internal override void DoTonerInfoQueries()
        {
            // Run-once guard for the toner pile. TonerInfosQueried is set only after all four
            // colors are handled.
            if (!TonerInfosQueried)
            {

                // A fresh toner pile is started. Records are added to it only at the end, in
                // black, cyan, magenta, yellow order.
                TonerInfoPile = new Pile();

                // All four records are created before any query. The supply-status decoding below
                // can then attach control-panel state to a color even when that color's own
                // queries added nothing.
                TrackedInfo pileBlackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo pileCyanToner = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo pileMagentaToner = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo pileYellowToner = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                bool boolBlackCartLocated = false;
                try
                {
                    // The located flag is set before querying. The two inner catches are separate,
                    // so a missing level still lets the print-head status query run for the same
                    // cartridge.
                    boolBlackCartLocated = true;
                    try
                    {
                        // queryToner_Ink_Levels receives both the current-level OID and the
                        // maximum-level OID for the color.
                        queryToner_Ink_Levels(pileBlackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // The last argument is the OID constant's own name, passed as text
                        // alongside its value.
                        queryPrintHeadStatus(pileBlackToner, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException) 
                {
                }

                bool boolCyanCartLocated = false;
                try
                {
                    // Cyan follows the black pattern: the flag is set first, then level and
                    // print-head status are queried, each in its own try.
                    boolCyanCartLocated = true;
                    try
                    {
                        queryToner_Ink_Levels(pileCyanToner, SnmpDefs.kOID_CYAN_TONER_LEVEL, SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(pileCyanToner, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool boolMagentaCartLocated = false;
                try
                {
                    // Magenta follows the same pattern as black and cyan.
                    boolMagentaCartLocated = true;
                    try
                    {
                        queryToner_Ink_Levels(pileMagentaToner, SnmpDefs.kOID_MAGENTA_TONER_LEVEL, SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(pileMagentaToner, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                bool boolYellowCartLocated = false;
                try
                {
                    // Yellow follows the same pattern, completing the four-color set.
                    boolYellowCartLocated = true;
                    try
                    {
                        queryToner_Ink_Levels(pileYellowToner, SnmpDefs.kOID_YELLOW_TONER_LEVEL, SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryPrintHeadStatus(pileYellowToner, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Keys "1" to "4" map to single-element lists holding the black, cyan, magenta and
                // yellow records. decodeConsumableBitsAndSetControlPanelState receives this map so
                // it can reach the record for each alert color.
                Hashtable contStatusPileHash = Hashtable.Synchronized(new Hashtable());
                ArrayList contStatusPileBlack = ArrayList.Synchronized(new ArrayList(1));
                ArrayList contStatusPileCyan = ArrayList.Synchronized(new ArrayList(1));
                ArrayList contStatusPileMagenta = ArrayList.Synchronized(new ArrayList(1));
                ArrayList contStatusPileYellow = ArrayList.Synchronized(new ArrayList(1));
                contStatusPileBlack.Add(pileBlackToner);
                contStatusPileCyan.Add(pileCyanToner);
                contStatusPileMagenta.Add(pileMagentaToner);
                contStatusPileYellow.Add(pileYellowToner);
                contStatusPileHash["1"] = contStatusPileBlack;
                contStatusPileHash["2"] = contStatusPileCyan;
                contStatusPileHash["3"] = contStatusPileMagenta;
                contStatusPileHash["4"] = contStatusPileYellow;

                try
                {
                    // The supply-out bitfield is read as bytes. Only the byte at index
                    // SnmpDefs.kZERO is decoded, once per color, each time with that color's mask.
                    sbyte[] notReadyAgentSupplyOut = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    // An empty reply skips decoding, which would otherwise index into an empty
                    // array.
                    if (0 != notReadyAgentSupplyOut.Length)
                    {
                        // Out alerts are decoded before low alerts, for each color in black, cyan,
                        // magenta, yellow order.
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_BLACK, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_CYAN, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_MAGENTA, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_YELLOW, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }

                    // The same variable is reused for the low-supply bitfield. Both reads share
                    // one try block, so an unsupported or failed supply-out query also skips this
                    // one.
                    notReadyAgentSupplyOut = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    if (0 != notReadyAgentSupplyOut.Length)
                    {
                        // Decoding is the same as for the out bitfield, but with kALERT_LOW as the
                        // alert type.
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_BLACK, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_CYAN, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_MAGENTA, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(contStatusPileHash, SnmpDefs.kALERT_YELLOW, notReadyAgentSupplyOut[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                }
                catch (EapMpsBillingDeviceQueryException)
                {
                }

                // A record is added when its located flag is set, or otherwise when decoding gave
                // it a control-panel-state element.
                if (true == boolBlackCartLocated)
                {
                    TonerInfoPile.addElement(pileBlackToner);
                }
                else if (null != pileBlackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(pileBlackToner);
                }

                if (true == boolCyanCartLocated)
                {
                    TonerInfoPile.addElement(pileCyanToner);
                }
                else if (null != pileCyanToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(pileCyanToner);
                }

                if (true == boolMagentaCartLocated)
                {
                    TonerInfoPile.addElement(pileMagentaToner);
                }
                else if (null != pileMagentaToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(pileMagentaToner);
                }

                if (true == boolYellowCartLocated)
                {
                    TonerInfoPile.addElement(pileYellowToner);
                }
                else if (null != pileYellowToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(pileYellowToner);
                }
                // The flag is set only after every color has been considered for the pile.
                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Holds fourteen OIDs: level, maximum level and print-head status for each of the four
        /// colors, then the two supply bitfields. These are the same OIDs DoTonerInfoQueries reads.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new string[]
        {
            SnmpDefs.kOID_BLACK_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL,
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_MAX_TONER_LEVEL,
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_MAX_TONER_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_MAX_TONER_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT,
            SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW,
        };
        #endregion
        #endregion
    }

    //============================================================================
    //============================================================================
    public class DeviceBucket_12 : SolvoZo
    {
        /// <summary>
        /// Built once in the constructor and passed to queryAllPaperSizePageCounts on each
        /// page-count run.
        /// </summary>
        private readonly string[][] paperSizes;
        //====================================================================
        public DeviceBucket_12(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Lists sixteen paper-size attributes, with the unknown entry last.
            var snmpPaperOidValues = new[] {
                ApplianceDefs.kATTR_LETTER_2,
                ApplianceDefs.kATTR_LEGAL_3,
                ApplianceDefs.kATTR_A4_26,
                ApplianceDefs.kATTR_EXEC_1,
                ApplianceDefs.kATTR_COM10_81,
                ApplianceDefs.kATTR_MONARCH_80,
                ApplianceDefs.kATTR_INTC5_91,
                ApplianceDefs.kATTR_INTDL_90,
                ApplianceDefs.kATTR_JISB5_45,
                ApplianceDefs.kATTR_INTB5_100,
                ApplianceDefs.kATTR_CUSTOM_101,
                ApplianceDefs.kATTR_A5_25,
                ApplianceDefs.kATTR_16K_17,
                ApplianceDefs.kATTR_JEXEC_18,
                ApplianceDefs.kATTR_ISOB5_65,
                ApplianceDefs.kATTR_UNKNOWN_32767,
            };

            // BuildPaperSizeArray combines these attributes with MonoPaperSizeOids. The value 6 is
            // passed through as is.
            paperSizes = BuildPaperSizeArray(snmpPaperOidValues, MonoPaperSizeOids, 6);

            // At construction, the inherited OidsListToQuery is extended with the trap-table toner
            // OIDs.
            PopulateListWithSnmpTableGetOids();
        }
        
        #region base overrides
        //====================================================================
        //====================================================================
        #region Protected_members

        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {

                // A new pile is started, so a run that threw earlier leaves nothing behind for
                // this attempt.
                PageCountsPile = new Pile();

                TrackedInfo pileGrayLevel = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // The seven queries share one try block, so the first unsupported OID stops the
                // rest of them.
                try
                {
                    // The disk total and mono duplex counts go into the total record. The calls
                    // after them add their own entries straight to the pile.
                    queryDiskTotalPageCount(pileGrayLevel);
                    queryMonoDimplexPageCounts(pileGrayLevel);
                    queryAllPaperSizePageCounts(PageCountsPile, ApplianceDefs.kATTR_ALL, paperSizes, false);
                    queryMopyScanCounts(PageCountsPile);
                    queryTotalCopyPrintedCount(PageCountsPile);
                    queryCopyJobScanCount(PageCountsPile);
                    queryDigitalSendCount(PageCountsPile);
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                    // Because of the null-conditional access, a null Address logs an empty host
                    // instead of throwing.
                    EapNetworkLib.EapLog.EapMpsBillingLog.Error("src=DeviceBucket_12, method=DoPageCountQueries, address=" + this.Address?.HostAddress + ", message=Required hard drive missing from device");
                    // Any unsupported OID among the seven calls is reported as the hard-drive
                    // message. The rethrow leaves PageCountsQueried false, and the pile keeps
                    // whatever entries were added before the failure.
                    throw new EapMpsBillingDeviceQueryGeneralException("Required hard drive missing from device");
                }

                // This call sits outside the try, so an unsupported OID here is not turned into
                // the hard-drive error.
                queryInFaxCounts(PageCountsPile);

                // The total record is added last, after every per-function entry.
                PageCountsPile.addElement(pileGrayLevel);

                PageCountsQueried = true;
            }
        }
        //====================================================================
        //====================================================================
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {

                // Only a black record is built, so the toner pile holds at most one entry.
                TonerInfoPile = new Pile();

                TrackedInfo pileBlackToner = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                bool boolBlackCartLocated = false;
                try
                {
                    // The flag is set first. Each of the five queries below has its own catch, so
                    // any of them may add nothing without stopping the others.
                    boolBlackCartLocated = true;
                    try
                    {
                        queryToner_Ink_Levels(pileBlackToner, SnmpDefs.kOID_BLACK_TONER_LEVEL, SnmpDefs.kOID_BLACK_MAX_TONER_LEVEL);
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // Manufacture date, model number, serial number and verification info are
                        // each optional for the record.
                        queryConsumStatManufactDate(pileBlackToner, SnmpDefs.kOID_BLACK_CART_MANUFACTURE_DATE, ApplianceDefs.kCARTRIDGE_MANUFACTURE_DATE_ELEMENT, "kOID_BLACK_CART_MANUFACTURE_DATE");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        // Appends the index "1" to the supplies-description OID. This is the same
                        // index passed to RetrieveCartridgeVerificationInfo below.
                        QueryConsumableModelNumber(pileBlackToner, SnmpDefs.kOID_PRTMARKERSUPPLIESDESCRIP + "1", ApplianceDefs.kCARTRIDGE_MODEL_NUMBER_ELEMENT, "kOID_PRTMARKERSUPPLIESDESCRIP1");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        queryConsumStatCartSerialNum(pileBlackToner, SnmpDefs.kOID_BLACK_CART_SERIAL_NUMBER, ApplianceDefs.kCARTRIDGE_SERIAL_NUMBER_ELEMENT,"kOID_BLACK_CART_SERIAL_NUMBER");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    {
                    }
                    try
                    {
                        RetrieveCartridgeVerificationInfo(pileBlackToner, "1");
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
                    // Built like the DeviceBucket_11 map but with only key "1", pointing to the
                    // black record. queryTrapTable_Toner receives the low and out alert codes.
                    Hashtable controlPanelStatusPile = Hashtable.Synchronized(new Hashtable());
                    ArrayList cpPileBlack = ArrayList.Synchronized(new ArrayList(1));
                    cpPileBlack.Add(pileBlackToner);
                    controlPanelStatusPile["1"] = cpPileBlack;
                    queryTrapTable_Toner(controlPanelStatusPile, SnmpDefs.kALERT_TONER_LOW_12, SnmpDefs.kALERT_TONER_OUT_13);
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // The black record is added when located, or otherwise when the trap table gave it
                // a control-panel-state element.
                if (true == boolBlackCartLocated)
                {
                    TonerInfoPile.addElement(pileBlackToner);
                }
                else if (null != pileBlackToner.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT))
                {
                    TonerInfoPile.addElement(pileBlackToner);
                }
                TonerInfosQueried = true;
            }
        }

        protected internal override void DoEioInfoQueries()
        {
            // Run-once guard for EIO data. EioInfoQueried is set only if queryEioInfo returns.
            if (!EioInfoQueried)
            {
                EioInfoPile = new Pile();

                // queryEioInfo receives the new pile and fills it directly.
                queryEioInfo(EioInfoPile);

                EioInfoQueried = true;
            }
        }

        private void PopulateListWithSnmpTableGetOids()
        {
            // Adds the OIDs that back queryTrapTable_Toner in DoTonerInfoQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableToner);
        }

        #endregion
        #endregion
    }

    //============================================================================
    //============================================================================
    public class DeviceBucket_13 : SolvoZo
    {
        //====================================================================
        public DeviceBucket_13(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        #region base overrides

        //====================================================================
        //====================================================================
        protected internal override void DoPageCountQueries()
        {
            // Same run-once guard. The flag is set only after every counter query has returned.
            if (!PageCountsQueried)
            {

                PageCountsPile = new Pile();
                // The engine count fills the total record. The scanner, copier, copy-scan, fax and
                // to-folder queries add their own entries to the pile.
                TrackedInfo pileGrayLevel = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pileGrayLevel);
                queryScannerCounts(PageCountsPile);
                queryCopierCount(PageCountsPile);
                queryCopyScanCounts(PageCountsPile);
                queryInFaxCounts(PageCountsPile);
                queryOutFaxCounts(PageCountsPile);
                queryToFolderScanCounts(PageCountsPile);
                // The total record is added last, after the per-function entries.
                PageCountsPile.addElement(pileGrayLevel);

                PageCountsQueried = true;
            }
        }

        #endregion

        private void PopulateListWithSnmpGetOids()
        {
            // Seven OID groups are added in the same order as the seven count queries in
            // DoPageCountQueries.
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryScannerCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopierCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryCopyScanCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryInFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryOutFaxCountsOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryToFolderScanCountsOids);
        }
    }
}
