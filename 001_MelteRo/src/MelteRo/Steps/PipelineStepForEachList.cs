/*
 * Runs one pass of a for-each loop. It takes the item at Pipeline.ListIterator from a named list,
 * or from the pipeline's input string when the name is _CurrentPipelineInputValue. It stores that
 * item as a string under the parameter named by listForEachItemValue, for the steps inside the
 * loop. It also saves the current order number in Pipeline.ListNextStepOrderNumber so that
 * PipelineStepEndForEachList can jump back here; that step advances and resets the iterator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepForEachList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName = null;
            object listItemType = null;
            object listForEachItemValue = null;
            Pipeline.Parameters.TryGetValue("listName", out listName);
            Pipeline.Parameters.TryGetValue("listItemType", out listItemType);
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out listForEachItemValue);

            string listN = (string)listName;
            ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);
            string listFEIV = (string)listForEachItemValue;

            List<object> objList = null;
            if (listN == "_CurrentPipelineInputValue")
            {
                objList = TypeConverter.StringListToTypedList((string)Pipeline.Parameters["PipelineInputValue"], type);
            }
            else
            {
                Pipeline.ListDictionary.TryGetValue(listN, out objList);
                if (objList == null)
                {
                    string err = string.Format("  PipelineStep #{0} ForEachList error: List {1} was not found.", Pipeline.ExecuteNextOrderNumber, listN);
                    Log.Error(err);
                    AddResultDetails(err);
                    stepResult = "ERROR";
                    return false;
                }
            }

            // ListIterator is zero-based, while the log below shows it plus one, so the first item
            // is reported as index 1.
            string objValue = Convert.ToString(objList.ElementAt(Pipeline.ListIterator));
            // Store the current list item in the for-each item parameter.
            Pipeline.Parameters.Remove(listFEIV);
            // Removing first replaces the value left by the previous pass; Add alone would throw
            // on the existing key.
            Pipeline.Parameters.Add(listFEIV, objValue);

            Log.DebugFormat("  PipelineStep #{0} ForEachList returned entry from {1} at index {2} mapping value = {3}.", Pipeline.ExecuteNextOrderNumber, listN, Pipeline.ListIterator + 1, objValue);
            Pipeline.ListNextStepOrderNumber = Pipeline.ExecuteNextOrderNumber;
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
