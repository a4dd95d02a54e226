/*
 * Reads the total page count and two ink levels, black and tri-color, from one class of ink
 * printer, and fills the base class's piles. Each query method runs once and then sets its flag. A
 * color's record joins TonerInfoPile only when its ink-level query returns without a no-data
 * exception, so the pile can hold zero, one or two records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class DeviceBucket_46 : SolvoZo
    {
        /// <summary>
        /// The two ink-level OIDs that DoTonerInfoQueries reads.
        /// </summary>
        private static readonly string[] bucketLevelOidsToQuery = new[]
            {
                SnmpDefs.kOID_BLACK_INK_LEVEL,
                SnmpDefs.kOID_TRI_INK_LEVEL
            };

        public DeviceBucket_46(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>
        /// a little like a do-over of DamDevice::DoTRackedInfoQueries(), but only stores the pagecount
        /// info we've requested in its super-class' page_counts_queries_ element in an effort to make the
        /// counters for this device more informative
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            // Later calls keep the pile from the first completed call.
            if (PageCountsQueried)
                return;
            PageCountsPile = new Pile();
            TrackedInfo trackedPagecounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);

            // The same page-count query is used for the four-color ink device. Any exception
            // leaves PageCountsQueried false.
            queryDeskJetPageCount(trackedPagecounts);
            PageCountsPile.addElement(trackedPagecounts);
            PageCountsQueried = true;
        }

        protected internal override void DoTonerInfoQueries()
        {
            if (TonerInfosQueried)
                return;
            TonerInfoPile = new Pile();
            TrackedInfo trackedBlackInfo = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);
            TrackedInfo trackedTriInfo = CreateTonerInfo(ApplianceDefs.kATTR_TRI);
            // The found flags are set only after queryInkLevel returns, so a no-data exception
            // leaves the flag false and the record is left out.
            bool foundBlackInk = false;
            try
            {
                queryInkLevel(trackedBlackInfo, SnmpDefs.kOID_BLACK_INK_LEVEL, "kOID_BLACK_INK_LEVEL");
                foundBlackInk = true;
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            bool foundTriInk = false;
            try
            {
                queryInkLevel(trackedTriInfo, SnmpDefs.kOID_TRI_INK_LEVEL, "kOID_TRI_INK_LEVEL");
                foundTriInk = true;
            }
            catch (EapMpsBillingNoDataAddedException)
            {
            }
            // Black is added before tri-color. If neither query found data, the pile stays empty
            // but the flag is still set.
            if (foundBlackInk)
                TonerInfoPile.addElement(trackedBlackInfo);
            if (foundTriInk)
                TonerInfoPile.addElement(trackedTriInfo);
            TonerInfosQueried = true;
        }

        private void PopulateListWithSnmpGetOids()
        {
            // Wraps each ink OID as an SNMP GET entry, then adds the page-count OIDs.
            OidsListToQuery.AddRange(bucketLevelOidsToQuery.Select(x => Tuple.Create(SnmpGetOperationType.SnmpGet, x)));
            OidsListToQuery.AddRange(RetrieveOids.QueryDeskJetPageCountOids);
        }
    }
}
