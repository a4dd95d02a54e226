using MelteRo;
using EapNetworkLib;
using EapXmlRepository;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib;
using McoTranslation.Message;
using McoCommonLib.MCObjectModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace McoTranslation.CustomProcessors.CdmQuickset
{
    //As part of Quick Set Object Model change, we need to modify the CdmQuickSets response that is receiving from the SDK .
    //So for this, we will remove the Quick Sets contains the factory=true and all rest of the QuickSet Object are desired and kept in the response ..
    public class CdmQuicksetResponseProcessor : McoResponseProcessor
    {
        // EAP Logger
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public CdmQuicksetResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {

        }

        /// <summary>
        /// Keeps every quick set whose factory entry is missing or is not the exact string "true",
        /// and rewrites the job ticket links of the kept ones in place. Always returns true.
        /// </summary>
        public override bool Process(string mcoName)
        {
            var cdmQuickSets = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals(mcoName)).Value as Collection<List<Mco>>;
            List<List<Mco>> qsDesireList = new List<List<Mco>>();

            //Find the factory value in the qsmco and skip if it is having true...
            Log.Debug("Entering into the foreach loop for checking the factory submco contains true value or not ");
            foreach (var qs in cdmQuickSets)
            {
                var factorySubMco = qs.FirstOrDefault((subMcos) => subMcos.Name.Equals("factory"));
                Log.Debug("Checking if the factorySubMco contains true value");
                // The comparison is case-sensitive, so only a lowercase "true" drops a quick set.
                if (factorySubMco == null || !factorySubMco.Value.ToString().Equals("true"))
                {
                    Log.Debug("Skipping the quick sets if factory contains true value");
                    //Added this for removing the duplicate href of cloud error logging ..
                    foreach (var item in qs)
                    {
                        if (item.Name.Equals("JobTicketId"))
                        {
                            Log.Debug("Enters into the JobTicketId submco");
                            var jobTicketIdColl = item.Value as Collection<List<Mco>>;
                            // Removes the entry at index 1 once, so at most one entry is dropped
                            // per JobTicketId.
                            if (jobTicketIdColl.Count > 1)
                            {
                                jobTicketIdColl.Remove(jobTicketIdColl[1]);
                            }
                            //SDk get the href value as jobticketId+URL , so split the url and include only JobTicketId.
                            foreach (List<Mco> mcos in jobTicketIdColl)
                            {
                                foreach (Mco mco in mcos)
                                {
                                    if (mco.Name == "Href")
                                    {
                                        // Keeps only the text after the last slash, e.g.
                                        // ".../jobTickets/42" becomes "42". A value without a
                                        // slash is kept whole.
                                        mco.Value = mco.Value.ToString().Split('/').Last();
                                        Log.Debug("Splitting the url");
                                    }
                                }
                            }
                        }
                    }

                    qsDesireList.Add(qs);
                }
            }
            // The collection is cleared and refilled rather than filtered inside the loop, because
            // changing a collection while it is being enumerated throws. Refilling keeps the same
            // instance that the response holds.
            cdmQuickSets.Clear();
            foreach(var qs in qsDesireList)
            {
                cdmQuickSets.Add(qs);
            }
            Log.Debug("Skipped the quick sets if any contains the true value and returns only other qs");
            return true;
        }
    }

}
