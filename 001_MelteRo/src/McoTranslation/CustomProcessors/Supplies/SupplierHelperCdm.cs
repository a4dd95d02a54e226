/*
 * Converts the Cdm supplies JSON in a device response into a tree of Mco objects shaped like the
 * Supplies MCO definition. ParseSuppliesCdm parses the PrtMarkerSupplies JSON, picks a starting
 * token from the supplies identifier path and hands it to RetrieveComplexMcoValuesFromJson. That
 * method walks the definition recursively, finding each sub-MCO through a JSON path looked up in a
 * caller-supplied dictionary under a key built by Getjsonpath. In collections, the marker colour,
 * consumable type and model number read earlier are matched against a caller-supplied string table
 * of marker rows to fill the type, description and colorant entries. Because of this, the order of
 * sub-MCOs in the definition matters. The private helpers map a consumable type to code strings
 * and copy a chosen table row into a one-row result.
 */
namespace McoTranslation.CustomProcessors.Supplies
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
    using McoTranslation.Message;
    using McoTranslation.Utility;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using ValueType = McoCommonLib.MCObjectModel.ValueType;

    /// <summary>
    /// SupplierHelperCdm Class
    /// </summary>
    public class SupplierHelperCdm
    {
        /// <summary>
        /// The parse supplies Cdm.
        /// </summary>
        /// <param name="inventoryLevel">
        /// The inventory level.
        /// </param>
        /// <param name="mcoResponse">
        /// The MCO response.
        /// </param>
        /// <param name="SuppliesInfoXpathCdm">
        /// The supplies info xpath cdm.
        /// </param>
        /// <param name="array">
        /// The array.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public static object ParseSuppliesCdm(string inventoryLevel, McoDeviceResponse mcoResponse, Dictionary<string, string> SuppliesInfoXpathCdm, string[,] array)
        {
            var prtmarkersupplies_mco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "Supplies");
            // Single throws unless exactly one Cdm MCO is named Supplies; its metadata supplies
            // the identifier path and the value type used below.
            Mco suppliesMco = McoHelper.GetMcos(MCFamily.Cdm).Single(m => m.Name.Equals("Supplies"));
            McoMetadata suppliesMcoMetadata = null;

            suppliesMcoMetadata = suppliesMco.Metadata;
            
            var supplyMco = suppliesMco.Value;

            // The JSON text comes from the suppliesValue parameter of the response key named
            // PrtMarkerSupplies and must parse as a JSON object; a parse error here is not caught,
            // since only RetrieveComplexMcoValuesFromJson catches JsonException.
            object json =
                JObject.Parse(
                    mcoResponse.McoResponses.Keys.SingleOrDefault(x => x.Name == "PrtMarkerSupplies")
                        .ParametersDictionary.FirstOrDefault(x => x.Key.Equals("suppliesValue")).Value.ToString().ToString());

            // Leading dots are removed so the identifier can serve as a SelectTokens path, e.g.
            // "..a.b" becomes "a.b".
            var tempSuppliesMCoId = suppliesMcoMetadata.Identifier.Id.TrimStart('.');

            // For a real identifier the first matching token is the start; the placeholder
            // NoTicket:NoIdentifier contains no dot, so its fallback path is "$" and the whole
            // document is used. FirstOrDefault yields null when nothing matches.
            var suppliesOutput = tempSuppliesMCoId != "NoTicket:NoIdentifier" ?
                                 ((JObject)json).SelectTokens(tempSuppliesMCoId).FirstOrDefault() :
                                 ((JObject)json).SelectTokens(tempSuppliesMCoId.LastIndexOf('.') >= 0 ? tempSuppliesMCoId.Substring(0, tempSuppliesMCoId.LastIndexOf('.')) : "$").FirstOrDefault();
            
            // The value type is read from the ValueType capability; the result is whatever the
            // walk returns, which can be a collection, a list, null or false.
            var suppliesObject = SupplierHelperCdm.RetrieveComplexMcoValuesFromJson(suppliesOutput, suppliesMco, (ValueType)suppliesMcoMetadata.Capabilities["ValueType"], SuppliesInfoXpathCdm, array);

            return suppliesObject;
        }

        /// <summary>
        /// The retrieve complex MCO values from JSON.
        /// </summary>
        /// <param name="mcoElement">
        /// The MCO element.
        /// </param>
        /// <param name="mco">
        /// The MCO.
        /// </param>
        /// <param name="mcoValueType">
        /// Type of the MCO value.
        /// </param>
        /// <param name="SuppliesInfoXpathCdm">
        /// The supplies info xpath cdm.
        /// </param>
        /// <param name="prtMarkerarray">
        /// The prt markerarray.
        /// </param>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public static object RetrieveComplexMcoValuesFromJson(JToken mcoElement, Mco mco, ValueType mcoValueType, Dictionary<string, string> SuppliesInfoXpathCdm, string[,] prtMarkerarray)
        {
            
            // Builds the value of one complex MCO from a JSON token. McoCollection gives a
            // Collection<Mco>, McoSet gives a List<Mco>, and any other value type gives null. A
            // JsonException raised at this level returns false, which a parent call then stores as
            // the sub-MCO value. Other exceptions, such as a missing dictionary key, a failed cast
            // or a failed number conversion, propagate.
            try
            {
                // jsonpath is shared by all sub-MCOs of one call and is reassigned only for names
                // other than Supply.
                var jsonpath = string.Empty;
                var subComponentValueFromMCO = string.Empty;

                // Filled from the Markercolor, ConsumableType and ConsumableModelNumber sub-MCOs
                // and read when a PrtMarkerSuppliesType sub-MCO is handled, so those three must
                // come earlier in the definition list to take effect.
                string consumableType = string.Empty;
                string consumableModelNumber = string.Empty;
                object markercolorResult = string.Empty;

                // Stays null for value types other than McoCollection and McoSet.
                object value = null;
                // Each table row has four columns: 0 is a type code compared with the consumable
                // codes, 2 is text searched for the model number that also feeds the description,
                // and 3 is colorant text compared with the marker colour that also feeds the
                // colorant value.
                const int SIZE = 4;
                var numberOfRows = prtMarkerarray.GetLength(0);
                // Holds the chosen row for this call. The PrtMarkerSuppliesType sub-MCO fills it,
                // and the PrtMarkerSuppliesDescription and PrtMarkerColorantValue sub-MCOs read it
                // later. If no row was chosen, the entries stay null and those two are skipped.
                string[] PrtMarkerCatridgeDetails = new string[SIZE];
               
                switch (mcoValueType)
                {
                    case ValueType.McoCollection:
                        {
                            // Value holds the sub-MCO templates; results are new Mco objects, but
                            // the cartridge branches below also overwrite the template's own
                            // Value.
                            var subMcos = mco.Value as List<Mco>;
                            Collection<Mco> subMcoCollection = new Collection<Mco>();
                            
                            var uniqueXpathCollection = new List<string>();
                            JArray subOutput = null;
                            object subResult = null;
                            foreach (var item in subMcos)
                            {
                                if (item.Name == "Supply")
                                {
                                    // A Supply sub-MCO treats the whole element as a JSON array,
                                    // parsed from its text, and handles each array element in
                                    // turn; jsonpath is not reassigned for it.
                                    subOutput = JArray.Parse(mcoElement.ToString()); ;
                                }
                                else
                                {
                                    // Every other sub-MCO needs an entry under its Getjsonpath
                                    // key, otherwise the indexer throws KeyNotFoundException; the
                                    // element is wrapped in a one-item array so the inner loop
                                    // runs once.
                                    jsonpath = SuppliesInfoXpathCdm[Getjsonpath(mco.Name, item.Name)];
                                    subOutput = new JArray();
                                    subOutput.Add(mcoElement);
                                }

                                foreach (var innerItem in subOutput)
                                {
                                    if (item.Name == "StatusList" || item.Name == "Status")
                                    {
                                        // Status and StatusList gather every token matching the
                                        // path; for matches a and b the result is the text [a,b],
                                        // and with no match it is null.
                                        var outputvalue = ((JObject)JToken.Parse(innerItem.ToString())).SelectTokens(jsonpath.ToString()).Select((JToken s) => s).ToList<object>();
                                        if (outputvalue.Count != 0)
                                        {
                                            subResult = "[" + string.Join(",", outputvalue) + "]";
                                        }
                                        else
                                        {
                                            subResult = null;
                                        }
                                    }

                                    if (item.Name != "StatusList" && item.Name != "Status")
                                    {
                                        // Any other Simple sub-MCO takes the raw value of the
                                        // single token at the path, or null when there is none.
                                        // The cast fails if that token is an object or an array. A
                                        // Complex one keeps null, so the check below recurses into
                                        // it.
                                        subResult = item.Type == McoCommonLib.MCObjectModel.McoType.Simple ?
                                        ((JValue)innerItem.SelectToken(jsonpath))?.Value : null;
                                    }

                                    // Simple sub-MCOs are added only when a value was found, and
                                    // Complex ones only while subResult is null. That covers every
                                    // Complex name except a Status or StatusList with matches.
                                    if ((subResult != null && item.Type == McoCommonLib.MCObjectModel.McoType.Simple) || (subResult == null && item.Type == McoCommonLib.MCObjectModel.McoType.Complex))
                                    {
                                        // Simple values are trimmed and normalized by name;
                                        // Complex values come from a recursive call on the same
                                        // element using the template's own ValueType capability.
                                        var myMCO = new Mco(item.Name, null, item.Type)
                                                            {
                                                                Metadata = item.Metadata,
                                                                Value = item.Type == McoCommonLib.MCObjectModel.McoType.Simple ?
                                                                CustomProcessorHelpers.NormalizeMcoValueCdm(item.Name, subResult != null ? subResult.ToString().Trim() : null) :
                                                                RetrieveComplexMcoValuesFromJson(innerItem, item, (ValueType)item.Metadata.Capabilities["ValueType"], SuppliesInfoXpathCdm, prtMarkerarray)
                                                            };
                                        subMcoCollection.Add(myMCO);
                                    }

                                    // Kept in normalized form, which is the form the CMYK, OPC and
                                    // colorant comparisons below use.
                                    if (item.Name == "Markercolor")
                                    {
                                        markercolorResult = CustomProcessorHelpers.NormalizeMcoValueCdm(item.Name, subResult != null ? subResult.ToString() : null);
                                    }

                                    if (item.Name == "ConsumableType")
                                    {
                                        consumableType = subResult != null ? subResult.ToString() : null;
                                    }

                                    if (item.Name == "ConsumableModelNumber")
                                    {
                                        consumableModelNumber = subResult != null ? subResult.ToString() : null;
                                    }
                                }

                                // Runs once per sub-MCO after its inner loop and is skipped when
                                // the marker colour is exactly CMYK; it acts only on the three
                                // sub-MCO names it tests.
                                if ((markercolorResult != null ? markercolorResult.ToString() : null) != "CMYK")
                                {
                                    var temArray = new string[numberOfRows, SIZE];
                                    // Only table rows whose type code is 3 or 5 can be chosen,
                                    // whatever the consumable type maps to.
                                    var list = new List<string>() { "3", "5" };
                                    if (item.Name == "PrtMarkerSuppliesType")
                                    {
                                        // Example: tonerCartridge maps to 21 and 3, and only rows
                                        // with code 3 pass the filter; they are copied in
                                        // mapped-code order, then in table order.
                                        var mappedConsumableTyprlist = SupplierHelperCdm.MappingForConsumableTypeEnum(consumableType);
                                        // finalCount cannot exceed the row count, because each
                                        // row's code equals at most one of the distinct mapped
                                        // codes.
                                        int finalCount = 0;
                                        foreach (var mappedValue in mappedConsumableTyprlist)
                                        {
                                            for (int i = 0; i < numberOfRows; i++)
                                            {
                                                if ((prtMarkerarray[i, 0] == mappedValue) && list.Contains(prtMarkerarray[i, 0]))
                                                {
                                                    temArray[finalCount, 0] = prtMarkerarray[i, 0];
                                                    temArray[finalCount, 1] = prtMarkerarray[i, 1];
                                                    temArray[finalCount, 2] = prtMarkerarray[i, 2];
                                                    temArray[finalCount, 3] = prtMarkerarray[i, 3];
                                                    finalCount++;
                                                }
                                            }
                                        }

                                        // Sized to the match count, but only row 0 is ever
                                        // written; each qualifying k overwrites it, so the last
                                        // qualifying row wins.
                                        var catridgeArray = new string[finalCount, SIZE];
                                        for (int k = 0; k < finalCount; k++)
                                        {
                                            if (temArray[k, 3] != null)
                                            {
                                                // A row with colorant text qualifies when that text
                                                // contains the marker colour, ignoring case, and
                                                // keeps its own colorant text in column 3.
                                                if (temArray[k, 0] != null && temArray[k, 3].ToLowerInvariant().Contains((markercolorResult != null ? markercolorResult.ToString().ToLowerInvariant() : null)))
                                                {
                                                    if (consumableModelNumber != null && temArray[k, 2] != null && temArray[k, 2].ToLowerInvariant().Contains(consumableModelNumber.ToLowerInvariant()))
                                                    {
                                                        catridgeArray = SupplierHelperCdm.MappingForCatridgeDetails(catridgeArray, temArray, k);
                                                        catridgeArray[0, 3] = temArray[k, 3];
                                                    }
                                                    else
                                                    {
                                                        catridgeArray = SupplierHelperCdm.MappingForCatridgeDetails(catridgeArray, temArray, k);
                                                        catridgeArray[0, 3] = temArray[k, 3];
                                                    }
                                                }
                                            }
                                            else if ((temArray[k, 0] == "9" || temArray[k, 0] == "10") && (markercolorResult != null ? markercolorResult.ToString() : null) != "OPC")
                                            {
                                                catridgeArray = SupplierHelperCdm.MappingCatridge(catridgeArray, temArray, k, (markercolorResult != null ? markercolorResult.ToString() : null));
                                                catridgeArray[0, 3] = markercolorResult != null ? markercolorResult.ToString() : null;
                                            }
                                            else if (temArray[k, 0] != null && temArray[k, 2] != null && consumableModelNumber != null && temArray[k, 2].ToLowerInvariant().Contains(consumableModelNumber.ToLowerInvariant()))
                                            {
                                                catridgeArray = SupplierHelperCdm.MappingForCatridgeDetails(catridgeArray, temArray, k);
                                                catridgeArray[0, 3] = markercolorResult != null ? markercolorResult.ToString() : null;
                                            }
                                        }

                                        // With no matches the array is empty and the details keep
                                        // what they held; if rows matched but none qualified, row
                                        // 0 is all null and the details become null.
                                        if (catridgeArray.Length > 0)
                                        {
                                            for (int i = 0; i < SIZE; i++)
                                            {
                                                PrtMarkerCatridgeDetails[i] = catridgeArray[0, i];
                                            }
                                        }

                                        if (PrtMarkerCatridgeDetails[0] != null)
                                        {
                                            item.Value = PrtMarkerCatridgeDetails[0];
                                            // The type code text, e.g. "3", becomes the integer 3.
                                            // Non-numeric text throws a FormatException, which is
                                            // not caught here.
                                            int tempIntVal = Convert.ToInt32(item.Value);
                                            item.Value = tempIntVal;
                                            var createItem = new Mco(item.Name, item.Value, item.Type);
                                            // Integer metadata is built only when the new Mco has
                                            // none.
                                            if (createItem.Metadata == null)
                                            {
                                                createItem.Metadata = ReturnMetadata.GetMetaDataForInteger(createItem);
                                            }
                                            
                                            subMcoCollection.Add(createItem);
                                        }
                                    }

                                    // Column 2 of the chosen row, with surrounding whitespace
                                    // removed, becomes a new string-valued sub-MCO, and the
                                    // template's Value is overwritten too.
                                    if (item.Name == "PrtMarkerSuppliesDescription" && PrtMarkerCatridgeDetails[2] != null)
                                    {
                                        item.Value = PrtMarkerCatridgeDetails[2];
                                        item.Value = item.Value.ToString().Trim('\n');
                                        item.Value = item.Value.ToString().Trim();
                                        var createItem = new Mco(item.Name, item.Value, item.Type);
                                        if (createItem.Metadata == null)
                                        {
                                            createItem.Metadata = ReturnMetadata.GetMetaDataForString(createItem);
                                        }

                                        subMcoCollection.Add(createItem);
                                    }

                                    // Same as the description, but using column 3, the colorant
                                    // text.
                                    if (item.Name == "PrtMarkerColorantValue" && PrtMarkerCatridgeDetails[3] != null)
                                    {
                                        item.Value = PrtMarkerCatridgeDetails[3];
                                        item.Value = item.Value.ToString().Trim('\n');
                                        item.Value = item.Value.ToString().Trim();
                                        var createItem = new Mco(item.Name, item.Value, item.Type);
                                        if (createItem.Metadata == null)
                                        {
                                            createItem.Metadata = ReturnMetadata.GetMetaDataForString(createItem);
                                        }

                                        subMcoCollection.Add(createItem);
                                    }
                                }
                            }

                            value = subMcoCollection;
                        }

                        break;
                    case ValueType.McoSet:
                        {
                            // Each sub-MCO is read at its own path relative to the element, and
                            // any whose token is missing is dropped, so the list can be shorter
                            // than the definition.
                            var subMcos = mco.Value as List<Mco>;
                            var subMcoSet = new List<Mco>();

                            foreach (Mco subMco in subMcos)
                            {
                                // The Getjsonpath key must exist in SuppliesInfoXpathCdm,
                                // otherwise the indexer throws KeyNotFoundException.
                                jsonpath = SuppliesInfoXpathCdm[Getjsonpath(mco.Name, subMco.Name)];

                                // The placeholder NoTicket:NoIdentifier makes the sub-MCO read the
                                // element itself through "$".
                                var subOutput = jsonpath.Equals("NoTicket:NoIdentifier") 
                                                ? mcoElement.SelectToken("$") 
                                                : mcoElement.SelectToken(jsonpath);

                                var itemToAdd = new Mco(subMco.Name, null, subMco.Type);

                                if (subOutput != null)
                                {
                                    itemToAdd.Metadata = subMco.Metadata;
                                    if (subMco.Type == McoCommonLib.MCObjectModel.McoType.Simple)
                                    {
                                        // A JSON null becomes null text through the
                                        // null-conditional operator; the token must be a value,
                                        // not an object or an array, for the cast to succeed.
                                        itemToAdd.Value = CustomProcessorHelpers.NormalizeMcoValueCdm(subMco.Name, ((JValue)subOutput).Value?.ToString().Trim());
                                    }
                                    else
                                    {
                                        ValueType valueType = (ValueType)subMco.Metadata.Capabilities["ValueType"];
                                        // Complex sub-MCOs recurse with their own ValueType
                                        // capability, and a nested false or null is stored as the
                                        // value.
                                        itemToAdd.Value = SupplierHelperCdm.RetrieveComplexMcoValuesFromJson(subOutput, subMco, valueType, SuppliesInfoXpathCdm, prtMarkerarray);
                                    }

                                    subMcoSet.Add(itemToAdd);
                                }
                            }

                            value = subMcoSet;
                        }

                        break;
                }

                return value;
            }
            catch (JsonException e)
            {
                string.Format("The method RetrieveComplexMcoValuesFromJson in SupplierHelperCdm failed: {0}", e);
                // The exception becomes the return value false, so callers receive a bool in place
                // of a collection.
                return false;
            }
        }

        /// <summary>
        /// Gets the json path.
        /// </summary>
        /// <param name="parentName">
        /// The parent name.
        /// </param>
        /// <param name="subName">
        /// The sub name.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string Getjsonpath(string parentName, string subName)
        {
            // Builds the SuppliesInfoXpathCdm key. Under parent Supply the key is the sub-name
            // alone, e.g. Markercolor. Otherwise the two names are joined, e.g. Supplies and
            // Supply give SuppliesSupply.
            if (parentName == "Supply")
            {
                return subName;
            }
            else
            {
                parentName = parentName + subName;
                return parentName;
            }
        }

        /// <summary>
        /// The method for Consumable Type Enum value.
        /// </summary>
        /// <param name="consumableType">
        /// consumable Type from MCO.
        /// </param>
        /// <returns>
        /// The <see cref="List{T}" />.
        /// </returns>
        private static List<string> MappingForConsumableTypeEnum(string consumableType)
        {
            // Returns the table type codes that a consumable type stands for, one or two code
            // strings per case; an unrecognized or null type falls to the default case.
            var tempList = new List<string>();
            switch (consumableType)
            {
                case "tonerCollectionUnit":
                    tempList.Add("8");
                    tempList.Add("18");
                    break;
                case "inkCartridge":
                    tempList.Add("5");
                    tempList.Add("6");
                    break;
                case "tonerCartridge":
                    tempList.Add("21");
                    tempList.Add("3");
                    break;
                case "imageDrum":
                    tempList.Add("9");
                    break;
                case "fuser":
                    tempList.Add("15");
                    break;
                case "developer":
                    tempList.Add("10");
                    break;
                case "preventativeMaintenanceKit":
                    tempList.Add("1");
                    break;
                case "maintenanceCartridge":
                    tempList.Add("1");
                    break;
                case "printhead":
                    tempList.Add("1");
                    break;
                case "adfPickupRoller":
                    tempList.Add("1");
                    break;
                case "paperTransferBelt":
                    tempList.Add("20");
                    break;
                case "inkCollectionUnit":
                    tempList.Add("8");
                    break;
                default:
                    tempList.Add("1");
                    break;
            }

            return tempList;
        }

        /// <summary>
        /// The method for mapping to Catridge Details.
        /// </summary>
        /// <param name="catridgeDetails">
        /// The catridge Details array list.
        /// </param>
        /// <param name="mappedConsumableTypeData">
        /// The mapped Consumable Type Data array list.
        /// </param>
        /// <param name="row">
        /// The current row being operated upon.
        /// </param>
        /// <returns>
        /// The <see cref="string[,]"/>.
        /// </returns>
        private static string[,] MappingForCatridgeDetails(string[,] catridgeDetails, string[,] mappedConsumableTypeData, int row)
        {
            // Copies columns 0 to 2 of the given row into row 0 in place and returns the same
            // array, leaving column 3 for the caller. The target must have at least one row, which
            // holds whenever the caller's k is below finalCount.
            catridgeDetails[0, 0] = mappedConsumableTypeData[row, 0];
            catridgeDetails[0, 1] = mappedConsumableTypeData[row, 1];
            catridgeDetails[0, 2] = mappedConsumableTypeData[row, 2];
            return catridgeDetails;
        }

        /// <summary>
        /// The method for mapping Catridge.
        /// </summary>
        /// <param name="catridgeDetails">
        /// The catridgeList.
        /// </param>
        /// <param name="mappedConsumableTypeData">
        /// The temporary list.
        /// </param>
        /// <param name="row">
        /// The row to consider during iteration.
        /// </param>
        /// <param name="color">
        /// The color.
        /// </param>
        /// <returns>
        /// The <see cref="string[,]"/>.
        /// </returns>
        private static string[,] MappingCatridge(string[,] catridgeDetails, string[,] mappedConsumableTypeData, int row, string color)
        {
            // The colour overrides the row passed in: Black, Cyan, Magenta and Yellow select rows
            // 0 to 3, and any other colour keeps the given row. For example, Magenta copies row 2.
            // Columns 0 to 2 go into row 0 in place, so the source needs enough rows for the index
            // chosen.
            switch (color)
            {
                case "Black":
                    row = 0;
                    break;
                case "Cyan":
                    row = 1;
                    break;
                case "Magenta":
                    row = 2;
                    break;
                case "Yellow":
                    row = 3;
                    break;
            }

            catridgeDetails[0, 0] = mappedConsumableTypeData[row, 0];
            catridgeDetails[0, 1] = mappedConsumableTypeData[row, 1];
            catridgeDetails[0, 2] = mappedConsumableTypeData[row, 2];
            return catridgeDetails;
        }
    }
}
