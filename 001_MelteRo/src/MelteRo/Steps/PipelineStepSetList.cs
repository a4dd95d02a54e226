/*
 * Creates or replaces a named list in the pipeline's ListDictionary, built from the last result as
 * the Operand directs: split from a pipe-separated string, split from a comma-separated string, or
 * taken from an existing List<object>. The resulting list becomes the step result. The item type
 * is only logged, so items taken from the string forms remain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepSetList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName;
            Pipeline.Parameters.TryGetValue("listName", out listName);
            object listItemType;
            Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

            string listN = (string)listName;
            string listIT = (string)listItemType;

            List<object> objectList = null;
            if (Operand == "RetrieveFromString")
            {
                string input = (string)Pipeline.LastResult;
                // Split keeps empty entries, so "a||b" gives [a, "", b] and an empty input gives
                // one empty item.
                objectList = new List<object>(input.Split('|'));
                Log.DebugFormat("  PipelineStep #{0} SetList configured object list {1} from {2} list {3}.", Pipeline.ExecuteNextOrderNumber, listN, listIT, input);
            }
            else if (Operand == "RetrieveFromObject")
            {
                // The incoming list object is stored itself, not a copy, so later changes through
                // either reference affect both.
                objectList = (List<object>)Pipeline.LastResult;
                Log.DebugFormat("  PipelineStep #{0} SetList configured object list {1} from object input list.", Pipeline.ExecuteNextOrderNumber, listN);
            }
            else if (Operand == "RetrieveFromCommaSeparatedString")
            {
                string input = (string)Pipeline.LastResult;
                objectList = new List<object>(input.Split(','));
                Log.DebugFormat("  PipelineStep #{0} SetList configured object list {1} from {2} list {3}.", Pipeline.ExecuteNextOrderNumber, listN, listIT, input);
            }
            else
            {
                string err = string.Format("  PipelineStep #{0} SetList error: Operand {1} is not valid for list {2}.", Pipeline.ExecuteNextOrderNumber, Operand, listN);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR";
                return false;
            }

            // Remove followed by Add replaces any existing list of this name, whereas CreateList
            // requires a name that is not yet in use.
            Pipeline.ListDictionary.Remove(listN);
            Pipeline.ListDictionary.Add(listN, objectList);
            Log.DebugFormat("  PipelineStep #{0} SetList returned list {1} with itemType = {2}.", Pipeline.ExecuteNextOrderNumber, listN, listIT);
            stepResult = objectList;
            return true;
        }
    }
}
