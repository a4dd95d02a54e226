/*
 * Closes a for-each loop opened by PipelineStepForEachList, resolving the same list by the same
 * rules. Its GetNextStep jumps back while items remain. Pipeline.ListIterator is the loop index
 * shared with ForEachList, and Pipeline.ListNextStepOrderNumber is the resume point that
 * ForEachList recorded. Once the index passes the end it is reset to 0 and execution continues
 * past the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepEndForEachList : PipelineStep
    {
        /// <summary>
        /// Set by Execute and read by GetNextStep, so Execute must run first on the same instance.
        /// </summary>
        List<object> list;
        protected override bool Execute(out object stepResult)
        {
            object listName = null;
            object listItemType = null;
            Pipeline.Parameters.TryGetValue("listName", out listName);
            Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

            string listN = (string)listName;
            ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

            if (listN == "_CurrentPipelineInputValue")
            {
                list = TypeConverter.StringListToTypedList((string)Pipeline.Parameters["PipelineInputValue"], type);
            }
            else
            {
                Pipeline.ListDictionary.TryGetValue(listN, out list);
                if (list == null)
                {
                    string err = string.Format("  PipelineStep #{0} GetList error: List {1} was not found.", Pipeline.ExecuteNextOrderNumber, listN);
                    Log.Error(err);
                    AddResultDetails(err);
                    stepResult = "ERROR";
                    return false;
                }
            }

            Log.DebugFormat("  PipelineStep #{0} EndForEachList iterating {1} of {2}.", Pipeline.ExecuteNextOrderNumber, Pipeline.ListIterator + 1, list.Count);
            stepResult = Pipeline.LastResult;
            return true;
        }

        public override PipelineStep GetNextStep()
        {
            PipelineStep step = null;
            // The increment happens before the comparison. With 3 items and ListIterator at 0, the
            // first pass makes it 1, which is below 3, so the loop repeats. The third pass makes
            // it 3, which exits the loop.
            if (++Pipeline.ListIterator < list.Count)
            {
                step = Pipeline.GetStep(Pipeline.ListNextStepOrderNumber);
                Pipeline.ExecuteNextOrderNumber = Pipeline.ListNextStepOrderNumber;
            }
            else
            {
                Pipeline.ListIterator = 0;
                step = Pipeline.GetStep(Pipeline.ExecuteNextOrderNumber);
            }

            return step;
        }
    }
}
