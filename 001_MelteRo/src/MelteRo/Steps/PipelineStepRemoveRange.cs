/*
 * Truncates a named list from the first item equal to the last result's string form through to the
 * end, then passes the last result through. For example, [a, b, c, d] with last result "b" becomes
 * [a].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepRemoveRange: PipelineStep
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
                ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

                List<object> objectList = null;
                Pipeline.ListDictionary.TryGetValue(listN, out objectList);
                string lastResultString = TypeConverter.TypedValueToStringValue(Pipeline.LastResult, type);
                int index = objectList.IndexOf(lastResultString);
                // This counts from the index to the end of the list. If the item is absent,
                // IndexOf returns -1 and RemoveRange throws ArgumentOutOfRangeException, which the
                // ArgumentException handler below catches.
                int count = objectList.Count() - index;
                objectList.RemoveRange(index, count);
            }
            catch (System.ArgumentException)
            {
                string err = string.Format("  PipelineStep #{0} RemoveRange error: {1} is not a valid DAT list item type.", Pipeline.ExecuteNextOrderNumber, (string)listItemType);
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
