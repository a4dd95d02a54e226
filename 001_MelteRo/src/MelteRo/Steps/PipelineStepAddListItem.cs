/*
 * Appends the pipeline's last result to a list named by the listName parameter in the pipeline's
 * ListDictionary, first converting it to its string form for the declared item type. The last
 * result then passes through unchanged as the step result.
 */
using System;
using System.Collections.Generic;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepAddListItem : PipelineStep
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
                // The parse ignores case. An unknown type name throws ArgumentException, and so
                // does a missing one, since ArgumentNullException derives from it; the catch below
                // turns either into an ERROR result.
                ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

                List<object> objectList = null;
                Pipeline.ListDictionary.TryGetValue(listN, out objectList);
                string lastResultString = TypeConverter.TypedValueToStringValue(Pipeline.LastResult, type);
                // Items are stored as strings, so RemoveListItem and RemoveRange must later match
                // against this same string form.
                objectList.Add(lastResultString);
                Log.DebugFormat("  PipelineStep #{0} AddListItem added {1} to list {2} with itemType = {3}.", Pipeline.ExecuteNextOrderNumber, lastResultString, listN, type);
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
