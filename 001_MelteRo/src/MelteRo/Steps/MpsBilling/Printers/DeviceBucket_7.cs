/*
 * Gathers one total page-count record for devices handled by DeviceBucket_7 and leaves everything
 * else to SolvoZo. DoPageCountQueries builds the record, passes it to QueryEnginePageCount and
 * then stores it in PageCountsPile.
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
    using Core = MelteRo.Steps.MpsBilling.Core;
    using Protocols = MelteRo.Steps.MpsBilling.Protocols;

    public class DeviceBucket_7 : SolvoZo
    {
        /// <summary>
        /// Initializes a new instance of the DeviceBucket_7 class.
        /// </summary>
        public DeviceBucket_7(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        protected internal override void DoPageCountQueries()
        {
            // PageCountsQueried is set only after the query returns. If QueryEnginePageCount
            // throws, the flag stays false and the next call starts again with a fresh pile.
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile();
                TrackedInfo pageCounts = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                QueryEnginePageCount(pageCounts);
                PageCountsPile.addElement(pageCounts);
                PageCountsQueried = true;
            }
        }
    }
}
