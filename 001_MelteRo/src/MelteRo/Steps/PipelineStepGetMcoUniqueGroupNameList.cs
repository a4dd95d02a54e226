/*
 * Builds the list of distinct ticket names used by the McoItems requests, taken from each item's
 * McoMetadata identifier.
 */
using System.Collections.Generic;
using System.Linq;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    internal class PipelineStepGetMcoUniqueGroupNameList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object configItemRequestsObject;
            // A missing McoItems parameter marks the config item Failed with InvalidInput instead
            // of throwing.
            if (!Pipeline.Parameters.TryGetValue("McoItems", out configItemRequestsObject))
            {
                stepResult = "ERROR_NULL_PARAMETER:McoItems";
                string errmsg = string.Format("PipelineStep parameter {0} is null.  Input Validation failed.", "McoItems");
                Log.Error(errmsg);
                AddResultDetails(errmsg);         
                Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                return false;
            }

            var configItemRequests = (List<ConfigItemRequest>)configItemRequestsObject;
            // GroupBy keeps keys in first-appearance order, so items on tickets A, B, A give [A,
            // B]; every item needs an McoMetadata parameter of that type.
            var ticketNames = configItemRequests.GroupBy(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket).Select(g => g.Key).ToList<object>();
            stepResult = ticketNames;
            return true;
        }
    }
}
