/*
 * Returns the string form of one item from a named list, taking the index from the Operand. The
 * operand is either a literal number or a $-prefixed parameter name whose value supplies the
 * index. A null operand and an unknown list each produce their own error code. An index that does
 * not parse, or is too large, makes the step convert an empty string instead of an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepGetListItem : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName = null;
            object listItemType = null;
            stepResult = string.Empty;
            try
            {
                Pipeline.Parameters.TryGetValue("listName", out listName);
                Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

                if (Operand == null)
                {
                    stepResult = "ERROR_NULL_OPERAND";
                    string err = string.Format("PipelineStep index operand is null.  An index operand must be provided.  Input Validation failed.");
                    Log.Error(err);
                    AddResultDetails(err);
                    return false;
                }
                if (Operand.StartsWith("$"))
                {
                    object val;
                    // Replace strips every $, not only the first, so "$idx" reads the parameter
                    // idx. A missing parameter converts to an empty string, which then fails to
                    // parse as an index.
                    string key = Operand.Replace("$",string.Empty);
                    Pipeline.Parameters.TryGetValue(key, out val);
                    // This overwrites Operand itself, so if this step instance runs again the
                    // parameter is not read again.
                    Operand = Convert.ToString(val);
                }

                string listN = (string)listName;
                ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

                List<object> objectList = null;
                Pipeline.ListDictionary.TryGetValue(listN, out objectList);
                if (objectList == null)
                {
                    stepResult = "ERROR_LIST_NULL";
                    string err = string.Format("PipelineStep list name parameter is null.  List name must be provided.  Input Validation failed.");
                    Log.Error(err);
                    AddResultDetails(err);
                    return false;
                }
                int index = 0;
                object listItem = string.Empty;
                // When parsing fails, TryParse leaves index at 0, which the log then reports. A
                // negative index passes this bound check, and ElementAt then throws
                // ArgumentOutOfRangeException, which the ArgumentException handler below catches.
                if (Int32.TryParse(Operand, out index) && index < objectList.Count)
                {
                    listItem = objectList.ElementAt(index);
                }
                stepResult = TypeConverter.TypedValueToStringValue(listItem, type);
                Log.DebugFormat("  PipelineStep #{0} GetListItem returned '{1}' from list = '{2}' at index {3} with itemType = {4}.", Pipeline.ExecuteNextOrderNumber, stepResult, listN, index, type);
            }
            catch (System.ArgumentException)
            {
                stepResult = "ERROR";
                string err = string.Format("  PipelineStep #{0} GetListItem error: {1} is not a valid DAT list item type.", Pipeline.ExecuteNextOrderNumber, (string)listItemType);
                Log.Error(err);
                AddResultDetails(err);
                return false;
            }
            return true;
        }
    }
}
