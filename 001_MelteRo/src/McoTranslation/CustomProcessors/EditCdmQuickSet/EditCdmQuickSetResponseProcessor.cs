/*
 * Post-processes a device response for the quick-set Mco named by the caller. On a Get it wraps
 * the returned child list as the only row of a new collection, and on a Set it drops any
 * EmailToList entry from the response; Process always returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;
using System.Collections.ObjectModel;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.EditCdmQuickSet
{
    public class EditCdmQuicksetResponseProcessor : McoResponseProcessor
    {
        /// <param name="mcoResponse">The instance of the McoDeviceResponse</param>
        /// <param name="operationType">The operation performed on the device</param>
        public EditCdmQuicksetResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            // The cast cannot fail, so when no name matches this is a default pair whose Key is
            // null, not a null pair.
            var quickSetMco = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName)) as KeyValuePair<Mco, McoResponseResult>?;
            if (operationType == RequestOperationType.Get && quickSetMco.Value.Key.Value != null)
            {
                Collection<List<Mco>> parentMco = new Collection<List<Mco>>();
                // The Get value becomes a one-row collection; for example, a child list [A, B]
                // becomes [[A, B]].
                List<Mco> quickSetObj = quickSetMco.Value.Key.Value as List<Mco>;
                parentMco.Add(quickSetObj);
                quickSetMco.Value.Key.Value = parentMco;
            }
            if (operationType == RequestOperationType.Set)
            {
                var emailToLstMco = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals("EmailToList"));
                if (emailToLstMco != null)
                    mcoResponse.RemoveMcoResponse(emailToLstMco);
            }
            return true;
        }
    }
}
