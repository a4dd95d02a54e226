namespace MelteRo.Steps
{
    using MelteRo.Binding;
    using MelteRo.Metadata;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Step to add new value to dictionary , it converts oid index to new value and inserts to dictionary list.
    /// </summary>
    internal class PipelineStepOidIndex : PipelineStep
    {
        /// <see cref="PipelineStep.Execute"/>
        protected override bool Execute(out object stepResult)
        {
            object listItemType = null;
            object stepInput = null;

            try
            {
                Pipeline.Parameters.TryGetValue("listName", out stepInput);
                Pipeline.Parameters.TryGetValue("listItemType", out listItemType);

                // The list must already exist in ListDictionary; if it does not, dictionaryList
                // stays null and Add throws.
                var listName = (string)stepInput;

                // Case-insensitive parse; an unknown or null type name throws ArgumentException,
                // which the catch turns into a step error.
                var itemType =
                    (ValueTypeType)Enum.Parse(typeof(ValueTypeType), (string)listItemType, true);

                // Getting the list of source objects 
                List<object> dictionaryList = null;
                Pipeline.ListDictionary.TryGetValue(listName, out dictionaryList);

                // Converting the Oid to text
                var listItem =
                    TypeConverter.TypedValueToStringValue(Pipeline.LastResult, itemType);

                // Removing the Oid and only getting the index value
                var listItemParts = listItem?.Split('.');

                // Only the last dotted part is kept, e.g. "1.3.6.1.2.1.25.3.2.1.1.7" adds "7". A
                // null conversion adds an empty string.
                var newListItem = listItemParts != null ? listItemParts[listItemParts.Count() - 1] : string.Empty;

                // Adding the new value to the collection list
                dictionaryList.Add(newListItem);

                Log.DebugFormat("  PipelineStep #{0} AddListItem added {1} to list {2} .", Pipeline.ExecuteNextOrderNumber, newListItem, listName);
            }
            catch (ArgumentException)
            {
                // The message blames the item type, yet any ArgumentException raised in the try
                // block, including one from the list add, ends up here.
                string errMsg = string.Format("  PipelineStep #{0} AddListItem error: {1} is not a valid DAT list item type.", Pipeline.ExecuteNextOrderNumber, (string)listItemType);
                Log.Error(errMsg);

                AddResultDetails(errMsg);
                stepResult = "ERROR";


                return false;
            }

            stepResult = Pipeline.LastResult;

            return true;
        }
    }
}
