/*
 * Gathers a device's total printed page count once, as a single entry in a new pile; everything
 * else comes from the SolvoZo base.
 */
namespace MelteRo.Steps.MpsBilling.Printers
{
    using MelteRo.Steps.MpsBilling.Printers.Common;
    using EapNetworkLib;

	public class DeviceBucket_9: SolvoZo
	{

        public DeviceBucket_9(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress) : base(credentials, deviceAddress)
        {
        }

        /// <summary>Do page count queries.</summary>
        protected internal override void DoPageCountQueries()
        {
            // Repeat calls do nothing once the flag is set.
            if (false == PageCountsQueried)
            {
                // A new pile each time, holding only this entry.
                PageCountsPile = new Pile();
                TrackedInfo pageCount = CreatePageCounts(ApplianceDefs.kATTR_PRINT, ApplianceDefs.kATTR_ALL, ApplianceDefs.kATTR_TOTAL);
                queryDeskJetPageCount(pageCount);
                PageCountsPile.addElement(pageCount);
                // Set last, so if the query throws, a later call retries.
                PageCountsQueried = true;
            }
        }
	}
}
