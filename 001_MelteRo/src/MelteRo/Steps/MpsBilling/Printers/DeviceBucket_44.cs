/*
 * Reads page counts and ink-supply data from one class of ink printer over SNMP, and fills the
 * piles that the base class uses. DoPageCountQueries stores a single total print page count.
 * DoTonerInfoQueries builds a record for each of black, cyan, magenta and yellow. It fills each
 * record with ink level, print-head status and cartridge verification data. It then reads two
 * supply-alert bit fields, one for "out" and one for "low", and decodes them against the same four
 * records before adding them to TonerInfoPile. Both query methods set a flag when they finish, so
 * repeated calls reuse the piles they already built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_44 : SolvoZo
    {
        /// <summary>
        /// The ten OIDs DoTonerInfoQueries reads one by one (four level/print-head pairs plus the
        /// two alert bit fields), kept as plain strings so they can be wrapped as SNMP GET entries
        /// below.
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

        public DeviceBucket_44(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// a little like a do-over of DamDevice::DoTRackedInfoQueries(), but only stores the pagecount
        /// info we've requested in its super-class' page_counts_queries_ element in an effort to make the
        /// counters for this device more informative
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Once a previous call has finished, the pile already built is kept and no query is
            // sent again.
            if (PageCountsQueried)
                return;
            PageCountsPile = new Pile();
            // One record holds the total print count, keyed by the print, all and total
            // attributes.
            TrackedInfo trackedPagecounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

            // Only NoDataAdded-free success is assumed here: any exception from this query leaves
            // PageCountsQueried false, so a later call starts again with a fresh pile.
            queryDeskJetPageCount(trackedPagecounts);
            PageCountsPile.addElement(trackedPagecounts);
            // Set last, so the flag only marks a pile that was fully built.
            PageCountsQueried = true;
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Same run-once guard as the page counts, backed by its own flag.
            if (TonerInfosQueried)
                return;
            TonerInfoPile = new Pile();
            // All four records are created before any query runs, because the alert decoding
            // further down reaches these same objects through the hashtable.
            TrackedInfo trackedBlackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            TrackedInfo trackedCyanInfo = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
            TrackedInfo trackedMagentaInfo = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
            TrackedInfo trackedYellowInfo = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);
            bool succeeds = false;
            // Each color repeats one pattern: an outer try around three inner tries. A missing ink
            // level therefore does not skip that color's print-head status or cartridge
            // verification query.
            try
            {
                succeeds = true;
                // Each inner catch swallows only the no-data exception. Any other exception leaves
                // the method, and TonerInfosQueried stays false.
                try
                {
                    queryInkLevel(trackedBlackInfo, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    queryPrintHeadStatus(trackedBlackInfo, SnmpDefs.kOID_BLACK_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_BLACK_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    // The cartridge index "1" goes with black, matching the "1" key under which
                    // the black record is stored in the table below.
                    RetrieveCartridgeVerificationInfo(trackedBlackInfo, "1");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // Cyan follows the black pattern, using cartridge index "2".
            bool succeeds2 = false;
            try
            {
                succeeds2 = true;
                try
                {
                    queryInkLevel(trackedCyanInfo, SnmpDefs.kOID_CYAN_INK_LEVEL, "kOID_CYAN_INK_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }

                try
                {
                    queryPrintHeadStatus(trackedCyanInfo, SnmpDefs.kOID_CYAN_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_CYAN_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    RetrieveCartridgeVerificationInfo(trackedCyanInfo, "2");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // Magenta uses cartridge index "3".
            bool succeeds3 = false;
            try
            {
                succeeds3 = true;
                try
                {
                    queryInkLevel(trackedMagentaInfo, SnmpDefs.kOID_MAGENTA_INK_LEVEL, "kOID_MAGENTA_INK_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    queryPrintHeadStatus(trackedMagentaInfo, SnmpDefs.kOID_MAGENTA_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_MAGENTA_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    RetrieveCartridgeVerificationInfo(trackedMagentaInfo, "3");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // Yellow uses cartridge index "4".
            bool succeeds4 = false;
            try
            {
                succeeds4 = true;
                try
                {
                    queryInkLevel(trackedYellowInfo, SnmpDefs.kOID_YELLOW_INK_LEVEL, "kOID_YELLOW_INK_LEVEL");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    queryPrintHeadStatus(trackedYellowInfo, SnmpDefs.kOID_YELLOW_INK_PRINT_HEAD_STATUS, ApplianceDefs.kPRINT_HEAD_STATUS_ELEMENT, "kOID_YELLOW_INK_PRINT_HEAD_STATUS");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
                try
                {
                    RetrieveCartridgeVerificationInfo(trackedYellowInfo, "4");
                }
                catch (EapMpsBillingNoDataAddedException)
                {
                }
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }

            // Maps each cartridge index ("1" to "4") to a one-element list holding that color's
            // record. Each decode call gets the whole table plus a color alert code, so it can
            // reach every record.
            Hashtable ht = Hashtable.Synchronized(new Hashtable());
            ArrayList tempToners = ArrayList.Synchronized(new ArrayList(1));
            ArrayList tempToners2 = ArrayList.Synchronized(new ArrayList(1));
            ArrayList tempToners3 = ArrayList.Synchronized(new ArrayList(1));
            ArrayList tempToners4 = ArrayList.Synchronized(new ArrayList(1));
            tempToners.Add(trackedBlackInfo);
            tempToners2.Add(trackedCyanInfo);
            tempToners3.Add(trackedMagentaInfo);
            tempToners4.Add(trackedYellowInfo);
            ht["1"] = tempToners;
            ht["2"] = tempToners2;
            ht["3"] = tempToners3;
            ht["4"] = tempToners4;
            // Both alert reads share one try. If the "out" query throws an unsupported-OID or
            // query exception, the "low" query is skipped as well, and the records keep whatever
            // the per-color queries stored.
            try
            {
                // The "out" alert arrives as a binary object. Each color is decoded from the same
                // byte using its own mask.
                sbyte[] bitValueForConsAlert = QueryBinaryObject(SnmpDefs.kOID_NOT_READY_AGENT_SUPPLY_OUT, "kOID_NOT_READY_AGENT_SUPPLY_OUT");
                // An empty reply is skipped, because reading index kZERO of a zero-length array
                // would throw.
                if (bitValueForConsAlert.Length != 0)
                {
                    // Only the byte at SnmpDefs.kZERO is read. The four calls differ only in the
                    // color alert code and the mask, and all pass kALERT_OUT.
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_BLACK, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kBLACK_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_CYAN, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kCYAN_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_MAGENTA, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kMAGENTA_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_YELLOW, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_OUT, SnmpDefs.kYELLOW_MASK);
                }
                // The "low" field is decoded the same way but with kALERT_LOW. It runs after the
                // "out" decoding, against the same records.
                bitValueForConsAlert = QueryBinaryObject(SnmpDefs.kOID_STATUS_AGENT_SUPPLY_LOW, "kOID_STATUS_AGENT_SUPPLY_LOW");
                if (bitValueForConsAlert.Length != 0)
                {
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_BLACK, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kBLACK_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_CYAN, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kCYAN_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_MAGENTA, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kMAGENTA_MASK);
                    decodeConsumableBitsAndSetControlPanelState(ht, SnmpDefs.kALERT_YELLOW, bitValueForConsAlert[SnmpDefs.kZERO], SnmpDefs.kALERT_LOW, SnmpDefs.kYELLOW_MASK);
                }
            }
            catch (EapMpsBillingDeviceQueryUnsupportedOidException)
            {
            }
            catch (EapMpsBillingDeviceQueryException)
            {
            }

            // A record joins the pile when its flag is set, or otherwise when it holds a
            // control-panel state element. The pile order is always black, cyan, magenta, yellow.
            if (succeeds)
                TonerInfoPile.addElement(trackedBlackInfo);
            else if (trackedBlackInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(trackedBlackInfo);
            if (succeeds2)
                TonerInfoPile.addElement(trackedCyanInfo);
            else if (trackedCyanInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(trackedCyanInfo);
            if (succeeds3)
                TonerInfoPile.addElement(trackedMagentaInfo);
            else if (trackedMagentaInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(trackedMagentaInfo);
            if (succeeds4)
                TonerInfoPile.addElement(trackedYellowInfo);
            else if (trackedYellowInfo.getElement(ApplianceDefs.kTONERCONTROLPANELSTATE_ELEMENT) != null)
                TonerInfoPile.addElement(trackedYellowInfo);
            // Reached only when no uncaught exception occurred above.
            TonerInfosQueried = true;
        }

        /// <summary>
        /// Appends this device's OIDs to the base class's OidsListToQuery: the ten supply OIDs, the
        /// page-count OIDs, and the verification OIDs for cartridges "1" to "4".
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            // Each string OID is paired with SnmpGetOperationType.SnmpGet to match the tuple type
            // the list holds.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("1"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("2"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("3"));
            OidsListToQuery.AddRange(RetrieveOids.RetrieveCartridgeVerificationInfoOids("4"));
        }
    }
}
