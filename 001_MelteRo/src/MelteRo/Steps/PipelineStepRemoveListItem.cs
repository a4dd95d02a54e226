/*
 * Removes from a named list the first item equal to the string form of the last result, the same
 * form that AddListItem stores. The last result passes through as the step result. An item that is
 * not in the list is only logged, while an invalid item type produces an ERROR result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepRemoveListItem : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName = null;
            object listItemType = null;

            try
            {
                Pipeline.Parameters.TryGetValue("listName", out listName);
                Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

                string listN = (string)listName;
                // The parse ignores case; a failure throws ArgumentException, which is handled by
                // the catch below.
                ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

                List<object> objectList = null;
                Pipeline.ListDictionary.TryGetValue(listN, out objectList);
                string lastResultString = TypeConverter.TypedValueToStringValue(Pipeline.LastResult, type);
                // List.Remove drops only the first equal entry, so duplicates stay in the list.
                // The comparison is string equality because the items are stored as strings.
                bool removed = objectList.Remove(lastResultString);
                if (removed) 
                { 
                    Log.DebugFormat("  PipelineStep #{0} ListItem {1} removed from list {2} with itemType = {3}.", Pipeline.ExecuteNextOrderNumber, lastResultString, listN, type); 
                }
                else 
                { 
                    Log.DebugFormat("  PipelineStep #{0} ListItem {1} not in list {2}.  Nothing to remove.", Pipeline.ExecuteNextOrderNumber, lastResultString, listN); 
                }
            }
            catch (System.ArgumentException)
            {
                string err = string.Format("  PipelineStep #{0} AddListItem error: {1} is not a valid DAT list item type.", Pipeline.ExecuteNextOrderNumber, (string)listItemType);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR";
                return false;
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
