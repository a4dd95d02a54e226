/*
 * Collects page counts and ink data from one printer model over SNMP on top of the SolvoZo base
 * class, as DeviceBucket_60 does but without any supply-out or supply-low alert queries.
 * DoPageCountQueries stores one print total in PageCountsPile, combining the engine page count
 * with the duplex count from the usage-monitoring OID. DoTonerInfoQueries stores one entry per ink
 * in TonerInfoPile, in black, cyan, magenta, yellow order. Each runs once, guarded by a base-class
 * flag that is set only after it finishes. PopulateListWithSnmpGetOids appends the OIDs read here
 * to the base query list.
 */
#region using

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;
using System;
using System.Linq;

#endregion using

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_61 : SolvoZo
    {
        /// <summary>
        /// Holds one level OID and one print-head status OID per ink, plus the usage-monitoring OID
        /// for the duplex count. There are no alert OIDs because this class decodes no supply
        /// alerts.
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
            SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA
        };

        public DeviceBucket_61(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress) { }

        protected internal override void DoPageCountQueries()
        {
            // If either query throws, the exception leaves the method with PageCountsQueried still
            // false, and the next call starts over with a new pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                var printPageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(printPageCount);
                queryBIJDuplexCount(printPageCount, SnmpDefs.kOID_PRINTER_USAGE_MONITORING_DATA);
                PageCountsPile.addElement(printPageCount);
                PageCountsQueried = true;
            }
        }

        protected internal override void DoTonerInfoQueries()
        {
            // Any exception other than EapMpsBillingNoDataAddedException leaves the method with
            // TonerInfosQueried false, so the next call replaces the pile that was partly built.
            if (!TonerInfosQueried)
            {
                TonerInfoPile = new Pile();
                var blackInk = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
                var cyanInk = CreateTonerInfo(ApplianceDefs.kATTR_CYAN);
                var magentaInk = CreateTonerInfo(ApplianceDefs.kATTR_MAGENTA);
                var yellowInk = CreateTonerInfo(ApplianceDefs.kATTR_YELLOW);

                var blackInkAdded = false;
                // The level and the print-head status are queried in separate blocks, so a no-data
                // exception from one still lets the other run. Cyan, magenta and yellow follow the
                // same pattern.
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

                // With no alert step, each ink goes into the pile straight after its own queries,
                // in black, cyan, magenta, yellow order.
                if (blackInkAdded)
                {
                    TonerInfoPile.addElement(blackInk);
                }

                if (cyanInkAdded)
                {
                    TonerInfoPile.addElement(cyanInk);
                }

                if (magentaInkAdded)
                {
                    TonerInfoPile.addElement(magentaInk);
                }

                if (yellowInkAdded)
                {
                    TonerInfoPile.addElement(yellowInk);
                }

                TonerInfosQueried = true;
            }
        }

        /// <summary>
        /// Appends each bucket OID as an SnmpGet request to the base class's OidsListToQuery,
        /// followed by the engine page-count entries from RetrieveOids. Each call appends the full
        /// set again without checking for entries already present.
        /// </summary>
        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
        }
    }
}
