/*
 * Collects page counts and per-color ink data from one kind of device over SNMP, using query
 * helpers inherited from SolvoZo. Each Do method runs its queries only while its queried flag is
 * false. It replaces its pile, fills template records and adds them, then sets the flag so later
 * calls leave the results alone. The ink path queries level and print-head status for black, cyan,
 * magenta and yellow. It then lists the four templates in a keyed table so supply-out and
 * supply-low alerts can be decoded onto them before they are added to TonerInfoPile. The static
 * OID array names the same OIDs the ink path reads, and PopulateListWithSnmpGetOids pairs them
 * with SnmpGet and appends the DeskJet page-count OIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Holds no state of its own: the constructor only forwards credentials and address to SolvoZo,
    /// and every pile and queried flag used below belongs to the base class.
    /// </summary>
    public class DeviceBucket_31 : SolvoZo
    {
        public DeviceBucket_31(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// Queries the device for a page count
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is set only after the record is added, so if queryDeskJetPageCount
            // throws, the flag stays false and the next call starts over with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Core.Pile();

                // Query the device for the page counts and populate the value into the queried pile
                var templatePageCounts =
                    CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                // The single record is keyed print/all/total, so this type reports no separate
                // color or mono counts.
                queryDeskJetPageCount(templatePageCounts);
                PageCountsPile.addElement(templatePageCounts);

                PageCountsQueried = true;
            }
        }

        /// <summary>
        /// Queries the device for consumable info.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            // TonerInfosQueried is set only at the very end, so any exception type not caught
            // below leaves it false and the next call rebuilds TonerInfoPile from scratch.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Core.Pile();

                // One template per color is created up front, and the queries, the alert table and
                // the pile all work on these same four objects.
                var templateInkInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var templateInkInfoCyan = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var templateInkInfoMagenta = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var templateInkInfoYellow = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                var blackConsumableFound = false;
                try
                {
                    // The flag is set before either query runs, so black counts as found even when
                    // both of its queries add no data.
                    blackConsumableFound = true;

                    // The level and the print-head status each have their own catch, so a no-data
                    // result for the level still lets the status query run.
                    try
                    {
                        queryInkLevel(templateInkInfoBlack, SnmpDefs.kOID_BLACK_INK_LEVEL,
                            "kOID_BLACK_INK_LEVEL");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        // The status query gets the same template as the level query, so both
                        // results land on one black record.
                        queryPrintHeadStatus(templateInkInfoBlack, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS,
                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Cyan, magenta and yellow repeat the black pattern with their own OIDs: the found
                // flag is set first, then the level and print-head status queries are each tried
                // separately.
                var cyanConsumableFound = false;
                try
                {
                    cyanConsumableFound = true;

                    try
                    {
                        queryInkLevel(templateInkInfoCyan, SnmpDefs.kOID_CYAN_INK_LEVEL,
                            "kOID_CYAN_INK_LEVEL");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(templateInkInfoCyan, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS,
                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                var magentaConsumableFound = false;
                try
                {
                    magentaConsumableFound = true;

                    try
                    {
                        queryInkLevel(templateInkInfoMagenta, SnmpDefs.kOID_MAGENTA_INK_LEVEL,
                            "kOID_MAGENTA_INK_LEVEL");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(templateInkInfoMagenta, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS,
                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                var yellowConsumableFound = false;
                try
                {
                    yellowConsumableFound = true;

                    try
                    {
                        queryInkLevel(templateInkInfoYellow, SnmpDefs.kOID_YELLOW_INK_LEVEL,
                            "kOID_YELLOW_INK_LEVEL");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }

                    try
                    {
                        queryPrintHeadStatus(templateInkInfoYellow, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS,
                            ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                    }
                    catch (Core.EapMpsBillingNoDataAddedException)
                    {
                    }
                }
                catch (Core.EapMpsBillingNoDataAddedException)
                {
                }

                // Each key maps to a one-element list holding one color's template, which is how
                // the decode calls below reach the records. Keys "1" to "4" follow the order
                // black, cyan, magenta, yellow, and the table and lists are wrapped with
                // Synchronized.
                var tonerInfoHash = Hashtable.Synchronized(new Hashtable());
                var alertTypeKeyBlack = ArrayList.Synchronized(new ArrayList(1));
                var alertTypeKeyCyan = ArrayList.Synchronized(new ArrayList(1));
                var alertTypeKeyMagenta = ArrayList.Synchronized(new ArrayList(1));
                var alertTypeKeyYellow = ArrayList.Synchronized(new ArrayList(1));

                alertTypeKeyBlack.Add(templateInkInfoBlack);
                alertTypeKeyCyan.Add(templateInkInfoCyan);
                alertTypeKeyMagenta.Add(templateInkInfoMagenta);
                alertTypeKeyYellow.Add(templateInkInfoYellow);

                tonerInfoHash["1"] = alertTypeKeyBlack;
                tonerInfoHash["2"] = alertTypeKeyCyan;
                tonerInfoHash["3"] = alertTypeKeyMagenta;
                tonerInfoHash["4"] = alertTypeKeyYellow;

                // One try covers both alert queries. If the supply-out query throws an
                // unsupported-OID or query exception, the supply-low query is skipped too, and the
                // templates keep only what the ink queries gave them.
                try
                {
                    //Control Panel State for supplies reported as out
                    var alert =
                        QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                    // An empty reply skips decoding, so alert is never indexed when it has zero
                    // length.
                    if (alert.Length != 0)
                    {
                        // All four calls read the same element of the reply and differ only in
                        // alert key and mask, so one reply value is decoded for every color, each
                        // through its own mask.
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_BLACK, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_CYAN, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_MAGENTA, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT,
                            SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_YELLOW, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                    }

                    //Control Panel State for supplies reported as low
                    alert = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                    // The low reply is decoded after the out reply on the same templates, so for a
                    // color that appears in both, its low decode runs last.
                    if (alert.Length != 0)
                    {
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_BLACK, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_CYAN, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_MAGENTA, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW,
                            SnmpDefs.kMAGENTA_MASK);
                        decodeConsumableBitsAndSetControlPanelState(tonerInfoHash,
                            SnmpDefs.kALERT_YELLOW, alert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                    }
                }
                catch (Core.EapMpsBillingDeviceQueryUnsupportedOidException)
                {
                }
                catch (Core.EapMpsBillingDeviceQueryException)
                {
                }

                // A color is added when its found flag is set. Otherwise it is kept only if alert
                // decoding left a control panel state element on it, meaning getElement returned
                // non-null. The four checks run in the order black, cyan, magenta, yellow, which
                // is the order records are added to TonerInfoPile.
                if (blackConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoBlack);
                }
                else
                {
                    var value =
                        templateInkInfoBlack.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (value != null)
                    {
                        TonerInfoPile.addElement(templateInkInfoBlack);
                    }
                }

                if (cyanConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoCyan);
                }
                else
                {
                    var value =
                        templateInkInfoCyan.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (value != null)
                    {
                        TonerInfoPile.addElement(templateInkInfoCyan);
                    }
                }

                if (magentaConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoMagenta);
                }
                else
                {
                    var value =
                        templateInkInfoMagenta.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (value != null)
                    {
                        TonerInfoPile.addElement(templateInkInfoMagenta);
                    }
                }

                if (yellowConsumableFound)
                {
                    TonerInfoPile.addElement(templateInkInfoYellow);
                }
                else
                {
                    var value =
                        templateInkInfoYellow.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT);
                    if (value != null)
                    {
                        TonerInfoPile.addElement(templateInkInfoYellow);
                    }
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Ten OIDs: the level and print-head status for each color, then the supply-out and
        /// supply-low alert OIDs, all read by DoTonerInfoQueries.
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
            SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW
        };

        /// <summary>
        /// Each OID in the array becomes an SnmpGet tuple appended to OidsListToQuery, followed by
        /// the DeskJet page-count OIDs. Nothing is cleared first, so a second call lists every OID
        /// twice.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
    }
}
