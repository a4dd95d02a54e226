using System.Collections.Generic;

using MelteRo.Steps.MpsBilling.Core;
using MelteRo.Steps.MpsBilling.Printers.Common;
using MelteRo.Steps.MpsBilling.Protocols;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Printers
{
    /// <summary>
    /// Summary description for 52.
    /// </summary>
    public class DeviceBucket_52 : SolvoZo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="deviceAddress"></param>
        public DeviceBucket_52(NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
            : base(credentials, deviceAddress)
        {
            // Registers only the bi-state toner trap table; the page count OIDs are not added by
            // this constructor.
            PopulateListWithSnmpTableGetOids();
        }

        #region DoXXX..Info Methods
        /// <summary>
        /// Only a total print count of engine plus duplex pages is produced; there is no color
        /// element.
        /// </summary>
        protected internal override void DoPageCountQueries()
        {
            if (!PageCountsQueried)
            {
                PageCountsPile = new Pile(); // initialize the PageCountsPile
                TrackedInfo thePageCounts = CreatePageCounts(
                    ApplianceDefs.kATTR_PRINT,
                    ApplianceDefs.kATTR_ALL,
                    ApplianceDefs.kATTR_TOTAL);

                QueryEnginePageCount(thePageCounts);
                queryDuplexPageCount(thePageCounts);
                PageCountsPile.addElement(thePageCounts);

                // mark that we've already queried the Page Counts
                PageCountsQueried = true;
            }
        }


        /// <summary>
        /// This device reports black toner only as a trap alert state, not as a level, so a single
        /// black info is produced.
        /// </summary>
        protected internal override void DoTonerInfoQueries()
        {
            if (!TonerInfosQueried)
            {

                bool succeeded = false;


                // initialize the TonerInfo pile
                TonerInfoPile = new Pile();

                // initialize the elements that we will store in the pile for the toner info
                TrackedInfo theTonerInfoBlack = CreateTonerInfo(ApplianceDefs.kATTR_BLACK);

                try
                {
                    // Success is recorded only when this call returns without throwing; if it
                    // throws, the pile stays empty.
                    queryTrapTable_BiStateToner(theTonerInfoBlack, SnmpDefs.kALERT_SEVERITY_3, SnmpDefs.kALERT_GROUP_10, SnmpDefs.kALERT_TONER_LOW_1104);
                    succeeded = true;
                }
                catch (EapMpsBillingNoDataAddedException) {}

                // track originally if the query succeed or not

                if (succeeded)
                {
                    TonerInfoPile.addElement(theTonerInfoBlack);

                }

                // mark that we've already queried the toner info
                TonerInfosQueried = true;
            }
        }

        #endregion

        private void PopulateListWithSnmpGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryEnginePageCountOids);
            OidsListToQuery.AddRange(RetrieveOids.QueryDuplexPageCountOids);
        }

        /// <summary>
        /// The bi-state trap table feeds queryTrapTable_BiStateToner in DoTonerInfoQueries.
        /// </summary>
        private void PopulateListWithSnmpTableGetOids()
        {
            OidsListToQuery.AddRange(RetrieveOids.QueryTrapTableBiStateToner);
        }

    }
}
