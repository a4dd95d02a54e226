/*
 * Collects page counts and four-colour ink data from a device and stores them in the base class's
 * PageCountsPile and TonerInfoPile. The page count pass builds one total record from the engine
 * count and the duplex count in the usage monitoring data. The toner pass makes black, cyan,
 * magenta and yellow records and fills each with its ink level and print-head status. It then
 * reads two status bitmaps, one for supplies that are out and one for supplies that are low, and
 * decodes each colour's flag with that colour's mask into the records through a map keyed by
 * supply index. Each pass runs only while its Queried flag is false and sets the flag only after
 * its pile is complete.
 */
using System;
using System.Collections;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using EapNetworkLib;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Protocols;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// This class harvests page count and supplies data from the device.
    /// Look at <see cref="SolvoZo"/> for more details.
    /// </summary>
    public class DeviceBucket_43 : SolvoZo
    {
        // constructor
        public DeviceBucket_43(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Does harvesting for page count data.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // After a pass completes, PageCountsQueried is true and later calls return at once
            // with the existing pile.
            if (!PageCountsQueried)
            {
                #region get printCounts

                // create pile to hold collected mono page counts
                PageCountsPile = new Pile();

                // create a TrackedInfo to hold totals.
                TrackedInfo totalInfo = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

                // Neither query here is wrapped, so an exception from either one escapes, leaves
                // PageCountsQueried false and leaves the new pile empty until a later call
                // succeeds.
                QueryEnginePageCount(totalInfo);

                // Reads the duplex count from the usage monitoring data object and writes it into
                // the same total record as the engine count.
                queryBIJDuplexCount(
                    totalInfo,
                    SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA);

                // The pile holds just this one record; this device reports no per-size or scan
                // counts.
                PageCountsPile.addElement(totalInfo);

                // Set only after the total is in the pile, so a failed pass is retried in full.
                PageCountsQueried = true;

                #endregion printCounts
            }
        }

        /// <summary>
        /// Does harvesting for supplies like toner and paper.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // The same run-once guard as the page counts, for the toner data.
            if (!TonerInfosQueried)
            {
                // create pile to hold collected data
                TonerInfoPile = new Pile();

                // All four records are created first so they exist for the supply map and for the
                // pile, even when every query for a colour adds no data.
                TrackedInfo blackTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                TrackedInfo cyanTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                TrackedInfo magentaTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                TrackedInfo yellowTonerInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                bool blackTonerAdded = false;
                try
                {
                    blackTonerAdded = true;
                    // Level and print-head status each have their own catch, so a missing level
                    // does not stop the status query for the same colour.
                    try
                    {
                        queryInkLevel(blackTonerInfo,
                            SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                    try
                    {
                        queryPrintHeadStatus(blackTonerInfo,
                            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                            "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                }
                catch (EapMpsBillingNoDataAddedException)
                { }

                // Cyan follows the black pattern: a flag, then a separate try for level and for
                // print-head status.
                bool cyanTonerAdded = false;
                try
                {
                    cyanTonerAdded = true;

                    try
                    {
                        queryInkLevel(cyanTonerInfo,
                            SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                    try
                    {
                        queryPrintHeadStatus(cyanTonerInfo,
                            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, 
                            "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }

                }
                catch (EapMpsBillingNoDataAddedException)
                { }

                // Magenta uses the same pattern with its own OIDs.
                bool magentaTonerAdded = false;
                try
                {
                    magentaTonerAdded = true;

                    try
                    {
                        queryInkLevel(magentaTonerInfo,
                            SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                    try
                    {
                        queryPrintHeadStatus(magentaTonerInfo,
                            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, 
                            "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                }
                catch (EapMpsBillingNoDataAddedException)
                { }

                // Yellow uses the same pattern; it is the last colour queried before the status
                // bitmaps.
                bool yellowTonerAdded = false;
                try
                {
                    yellowTonerAdded = true;

                    try
                    {
                        queryInkLevel(yellowTonerInfo,
                            SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                    try
                    {
                        queryPrintHeadStatus(yellowTonerInfo,
                            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT,
                            "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException)
                    { }
                }
                catch (EapMpsBillingNoDataAddedException)
                { }

                // Maps the supply indexes "1" to "4" to black, cyan, magenta and yellow. The map
                // is passed to every decode call below together with a colour alert constant and
                // that colour's mask.
                Hashtable tableTonerSupplyToInfoMap =
                    Hashtable.Synchronized(new Hashtable());

                // Each list holds exactly one record, because each colour has one supply under its
                // index.
                ArrayList blackList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList cyanList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList magentaList = ArrayList.Synchronized(new ArrayList(1));
                ArrayList yellowList = ArrayList.Synchronized(new ArrayList(1));

                blackList.Add(blackTonerInfo);
                cyanList.Add(cyanTonerInfo);
                magentaList.Add(magentaTonerInfo);
                yellowList.Add(yellowTonerInfo);

                // The index-to-colour pairing here has to match the colour constants and masks in
                // the decode calls.
                tableTonerSupplyToInfoMap["1"] = blackList;
                tableTonerSupplyToInfoMap["2"] = cyanList;
                tableTonerSupplyToInfoMap["3"] = magentaList;
                tableTonerSupplyToInfoMap["4"] = yellowList;

                // Both bitmap reads share one try. If the out query fails, the low query is
                // skipped too. Both exception types are swallowed, so the four records are still
                // added below.
                try
                {
                    sbyte[] supplyCountBits;

                    // Only the byte at kZERO of the reply is used by the decode calls.
                    supplyCountBits = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT,
                            "kOID_NOT_READY_AGENT_SUPPLY_OUT");

                    // An empty reply skips decoding rather than indexing into an empty array.
                    if (supplyCountBits.Length > 0)
                    {
                        // The same status byte is passed four times with different masks, so each
                        // colour's flag is tested on its own and marked with kALERT_OUT.
                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_BLACK,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kBLACK_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_CYAN,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kCYAN_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_MAGENTA,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kMAGENTA_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_YELLOW,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kYELLOW_MASK);
                    }

                    // Same decoding as above, for the low bitmap, marked with kALERT_LOW; the same
                    // variable is reused for this reply.
                    supplyCountBits = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW,
                            "kOID_STATUS_AGENT_SUPPLY_LOW");

                    // As above, an empty low reply skips all four decode calls.
                    if (supplyCountBits.Length > 0)
                    {
                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_BLACK,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW,
                            SnmpDefs.kBLACK_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_CYAN,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW,
                            SnmpDefs.kCYAN_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_MAGENTA,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW,
                            SnmpDefs.kMAGENTA_MASK);

                        decodeConsumableBitsAndSetControlPanelState(
                            tableTonerSupplyToInfoMap, SnmpDefs.kALERT_YELLOW,
                            supplyCountBits[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW,
                            SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                }
                catch (EapMpsBillingDeviceQueryException)
                {
                }

                // Records are added in black, cyan, magenta, yellow order, after the bitmaps have
                // set any control panel state on them.
                if (blackTonerAdded)
                {
                    TonerInfoPile.addElement(blackTonerInfo);
                }
                else
                {
                    // we queried the toner but now have none
                    if (blackTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(blackTonerInfo);
                    }
                }
                if (cyanTonerAdded)
                {
                    TonerInfoPile.addElement(cyanTonerInfo);
                }
                else
                {
                    // we queried the toner but now have none
                    if (cyanTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(cyanTonerInfo);
                    }
                }
                if (magentaTonerAdded)
                {
                    TonerInfoPile.addElement(magentaTonerInfo);
                }
                else
                {
                    // we queried the toner but now have none
                    if (magentaTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(magentaTonerInfo);
                    }
                }
                if (yellowTonerAdded)
                {
                    TonerInfoPile.addElement(yellowTonerInfo);
                }
                else
                {
                    // we queried the toner but now have none
                    if (yellowTonerInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(yellowTonerInfo);
                    }
                }

                // Set only after all four colours have been handled.
                TonerInfosQueried = true;
            }
        }

        private static readonly string[] bucketLevelOidsToQuery =
        {
            SnmpDefs.kOID_BLACK_INK_LEVEL,
            SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_CYAN_INK_LEVEL,
            SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_MAGENTA_INK_LEVEL,
            SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_YELLOW_INK_LEVEL,
            SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
            SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT,
            SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW,
            SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
        };

        private void PopulateListWithSnmpGetOids()
        {
            this.OidsListToQuery.AddRange(
                bucketLevelOidsToQuery.Select(x => new Tuple<SnmpGetOperationType, string>(SnmpGetOperationType.SnmpGetNext, x))); 

            this.OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
    }
}
