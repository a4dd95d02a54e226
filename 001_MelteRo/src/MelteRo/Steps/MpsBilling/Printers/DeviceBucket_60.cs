/*
 * Collects page counts and ink-supply data from one printer model over SNMP, using the query
 * helpers and shared state of the SolvoZo base class. DoPageCountQueries fills PageCountsPile with
 * a single print total. DoTonerInfoQueries fills TonerInfoPile with one toner-info entry per ink,
 * in black, cyan, magenta, yellow order, and runs the supply-out and supply-low alert bits through
 * a decoder for those same entries. Each method runs its queries once and then sets a base-class
 * flag, so later calls return without touching the device. PopulateListWithSnmpGetOids appends
 * this model's OIDs, plus the engine page-count OIDs, to the base class's query list.
 */
#region using

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Collections;
using System.Linq;

#endregion using

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_60 : SolvoZo
    {
        /// <summary>
        /// The OIDs this model reads: a level OID and a print-head status OID for each of the four
        /// inks, the two supply alert OIDs decoded in DoTonerInfoQueries, and the usage-monitoring
        /// OID used for the duplex count. PopulateListWithSnmpGetOids turns every entry into an
        /// SnmpGet request, so keep this list in step with the OIDs the methods below query.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new[]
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

        public DeviceBucket_60(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

        protected internal override void DoPageCountQueries()
        {
            // The flag is set only as the last step. If QueryEnginePageCount or
            // queryBIJDuplexCount throws, the exception leaves the method with the flag still
            // false, and the next call rebuilds the pile from scratch.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var printPageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // Both queries write into the same record, first the engine page count and then
                // the duplex count read from the usage-monitoring OID.
                QueryEnginePageCount(printPageCount);
                queryBIJDuplexCount(printPageCount, SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA);
                PageCountsPile.addElement(printPageCount);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // The guard works as in DoPageCountQueries. Any exception other than the ones caught
            // below leaves TonerInfosQueried false, so the next call starts again with a new pile.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                // All four toner-info objects are created up front, so the alert decoding below
                // can be handed them through the hash table whatever their own queries returned.
                var blackInk = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var cyanInk = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var magentaInk = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var yellowInk = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                var blackInkAdded = false;
                // The level and the print-head status are tried in separate blocks, so a no-data
                // exception from the level query still lets the print-head query run. The added
                // flag is set before either query.
                try
                {
                    blackInkAdded = true;
                    try
                    {
                        queryInkLevel(blackInk, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryPrintHeadStatus(blackInk, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan, magenta and yellow repeat the black pattern. Exception types other than
                // EapMpsBillingNoDataAddedException are not caught here and leave the method.
                var cyanInkAdded = false;
                try
                {
                    cyanInkAdded = true;
                    try
                    {
                        queryInkLevel(cyanInk, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryPrintHeadStatus(cyanInk, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var magentaInkAdded = false;
                try
                {
                    magentaInkAdded = true;
                    try
                    {
                        queryInkLevel(magentaInk, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryPrintHeadStatus(magentaInk, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                var yellowInkAdded = false;
                try
                {
                    yellowInkAdded = true;
                    try
                    {
                        queryInkLevel(yellowInk, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                    try
                    {
                        queryPrintHeadStatus(yellowInk, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    }
                    catch (EapMpsBillingNoDataAddedException) { }
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                // Keys "1" to "4" map to one-item lists that hold the black, cyan, magenta and
                // yellow objects created above. Each decode call below receives this whole table
                // together with an alert key, rather than a single ink object.
                var inkHashTable = Hashtable.Synchronized(new Hashtable());
                var blackList = ArrayList.Synchronized(new ArrayList(1));
                var cyanList = ArrayList.Synchronized(new ArrayList(1));
                var magentaList = ArrayList.Synchronized(new ArrayList(1));
                var yellowList = ArrayList.Synchronized(new ArrayList(1));
                blackList.Add(blackInk);
                cyanList.Add(cyanInk);
                magentaList.Add(magentaInk);
                yellowList.Add(yellowInk);
                inkHashTable["1"] = blackList;
                inkHashTable["2"] = cyanList;
                inkHashTable["3"] = magentaList;
                inkHashTable["4"] = yellowList;

                // Both alert queries share one try block. If the supply-out query throws an
                // unsupported-OID or query exception, the supply-low query is skipped too, and the
                // inks keep only what the level and head queries gave them.
                try
                {
                    var supplyOut = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    // Only the byte at index kTHREE is decoded, once per colour with that colour's
                    // mask. A reply shorter than four bytes, for example two, is skipped and no
                    // out alert is decoded.
                    if (4 <= supplyOut.Length)
                    {
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_BLACK, supplyOut[SnmpDefs.kTHREE], SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_CYAN, supplyOut[SnmpDefs.kTHREE], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_MAGENTA, supplyOut[SnmpDefs.kTHREE], SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_YELLOW, supplyOut[SnmpDefs.kTHREE], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }
                    // The low-supply alert is decoded the same way, after the supply-out decoding
                    // and on the same four objects.
                    var supplyLow = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    if (4 <= supplyLow.Length)
                    {
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_BLACK, supplyLow[SnmpDefs.kTHREE], SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_CYAN, supplyLow[SnmpDefs.kTHREE], SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_MAGENTA, supplyLow[SnmpDefs.kTHREE], SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(inkHashTable, SnmpDefs.kALERT_YELLOW, supplyLow[SnmpDefs.kTHREE], SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (EapMpsBillingDeviceQueryUnsupportedOidException) { }
                catch (EapMpsBillingDeviceQueryException) { }

                // Inks are added to the pile in black, cyan, magenta, yellow order.
                if (blackInkAdded)
                {
                    TonerInfoPile.addElement(blackInk);
                }
                else
                {
                    if (blackInk.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(blackInk);
                    }
                }

                if (cyanInkAdded)
                {
                    TonerInfoPile.addElement(cyanInk);
                }
                else
                {
                    if (cyanInk.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(cyanInk);
                    }
                }

                if (magentaInkAdded)
                {
                    TonerInfoPile.addElement(magentaInk);
                }
                else
                {
                    if (magentaInk.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(magentaInk);
                    }
                }

                if (yellowInkAdded)
                {
                    TonerInfoPile.addElement(yellowInk);
                }
                else
                {
                    if (yellowInk.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                    {
                        TonerInfoPile.addElement(yellowInk);
                    }
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Wraps each bucket OID in an SnmpGet request and appends it to the base class's
        /// OidsListToQuery, then appends the ready-made engine page-count entries from
        /// RetrieveOids. Nothing checks for entries already in the list, so each call appends the
        /// full set again.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
    }
}
