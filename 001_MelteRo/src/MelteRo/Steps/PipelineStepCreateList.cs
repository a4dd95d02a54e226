/*
 * Registers a new empty list under the listName parameter in the pipeline's ListDictionary, so
 * that later list steps can fill, read or iterate it. The item type is only logged, and the last
 * result passes through.
 */
using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepCreateList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName;
            Pipeline.Parameters.TryGetValue("listName", out listName);
            object listItemType;
            Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

            string listN = (string)listName;
            string listI = (string)listItemType;

            List<object> objectList = new List<object>();
            // Dictionary.Add throws ArgumentException if the name already exists, whereas SetList
            // replaces an existing list.
            Pipeline.ListDictionary.Add(listN, objectList);
            Log.DebugFormat("  PipelineStep #{0} CreateList created list {1} with itemType = {2}.", Pipeline.ExecuteNextOrderNumber, listN, listI);
            stepResult = Pipeline.LastResult;
            return true;
        }

    }
}
