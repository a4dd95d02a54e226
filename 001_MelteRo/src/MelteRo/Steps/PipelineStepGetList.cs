/*
 * Reads a named list from the pipeline's ListDictionary and returns it in the form the Operand
 * selects: a converted string, an XML form built from the root and item tag parameters, or the
 * list object itself. A missing list or an unrecognised operand produces an ERROR result and
 * returns false. Unlike the other list steps, this one makes the list the step result instead of
 * passing the last result through.
 */
using System;
using System.Collections.Generic;

using MelteRo.Pipes;
using MelteRo.Metadata;
using MelteRo.Binding;

namespace MelteRo.Steps
{
    class PipelineStepGetList : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object listName;
            Pipeline.Parameters.TryGetValue("listName", out listName);
            object listItemType;
            Pipeline.Parameters.TryGetValue("listItemType", out listItemType);
            object rootXml;
            Pipeline.Parameters.TryGetValue("listRootXmlTag", out rootXml);
            object childrenXml;
            Pipeline.Parameters.TryGetValue("listItemXmlTag", out childrenXml);


            string listN = (string)listName;
            // This parse runs outside any try, so an unknown or missing listItemType throws here
            // rather than producing an ERROR result.
            ValueTypeType type = (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);
            string rootEle = (string)rootXml;
            string childrenEle = (string)childrenXml;

            List<object> objectList = null;
            Pipeline.ListDictionary.TryGetValue(listN, out objectList);
            if (objectList == null)
            {
                string err = string.Format("  PipelineStep #{0} GetList error: list {1} was not found.", Pipeline.ExecuteNextOrderNumber, listN);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR";
                return false;
            }

            // Operand comparisons are exact and case-sensitive, so for example "returnasstring"
            // falls through to the error branch.
            if (Operand == "ReturnAsString")
            {
                stepResult = TypeConverter.TypedListToStringList(objectList, type);
                Log.DebugFormat("  PipelineStep #{0} GetList returned list {1} with itemType {2} as a string = {3}", Pipeline.ExecuteNextOrderNumber, listN, type, stepResult);
            }
            else if (Operand == "ReturnAsXml")
            {
                stepResult = TypeConverter.TypedListToXml(objectList, type, rootEle, childrenEle);
                Log.DebugFormat("  PipelineStep #{0} GetList returned list {1} with itemType {2} as xml = {3}", Pipeline.ExecuteNextOrderNumber, listN, type, stepResult);
            }
            else if (Operand == "ReturnAsObject")
            {
                // Returns the stored list itself, so changes made through this result also change
                // the list held in ListDictionary.
                stepResult = objectList;
                Log.DebugFormat("  PipelineStep #{0} GetList returned list {1} with itemType = {2}.", Pipeline.ExecuteNextOrderNumber, listN, type);
            }
            else
            {
                string err = string.Format("  PipelineStep #{0} GetList error: Operand {1} is not valid for list {2}.", Pipeline.ExecuteNextOrderNumber, Operand, listN);
                Log.Error(err);
                AddResultDetails(err);
                stepResult = "ERROR";
                return false;
            }

            return true;
        }
    }
}
