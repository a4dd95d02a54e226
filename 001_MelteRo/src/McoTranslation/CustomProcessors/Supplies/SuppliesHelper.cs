/*
 * Builds the Supplies response of a device from its usage-counter XML by matching template MCOs
 * against elements pulled out of embedded XML documents. ProcessSupplies first flattens the
 * PrtMarkerSupplies rows into a string grid with CreateSuppliesOid, and picks a Supplies template
 * family from the response processor name. It then extracts the maintenance, consumable-config and
 * product-usage documents with GetConsumableConfigTicketFromUsageCollection. ParseSupplies and
 * ParseSupply walk the template MCOs over each extracted element, and ParseComplexMcoValues
 * recurses through nested sets and collections, using the grid to fill the marker-supply fields. A
 * namespace manager rebuilt on each extraction and name-to-XPath dictionaries drive every lookup.
 * UpdateCartridgePagesPrinted later derives a pages-printed value from entries already parsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using McoCommonLib.MCObjectModel;
using McoTranslation;
using McoTranslation.CustomProcessors;
using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Xml.Linq;
using System.Xml.XPath;
using EapXmlRepository;
using ValueType = McoCommonLib.MCObjectModel.ValueType;
namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// Holds no fields; every member is static, and all working state (namespace manager, XPath
    /// map, supplies grid, result collection) is passed in as parameters.
    /// </summary>
    public class SuppliesHelper
    {
        /// <summary>
        /// Copies the prefixed namespace declarations found on the document's elements, root
        /// included, into an existing manager so that XPath expressions using those prefixes
        /// resolve.
        /// </summary>
        internal static void CreateNamespaceManagerFromDocument(XDocument xmlDoc, XmlNamespaceManager nsMgr)
        {
            if (nsMgr == null)
            {
                throw new ArgumentNullException("nsMgr");
            }

            foreach (var attribute in xmlDoc.Descendants().Attributes().Cast<XAttribute>().Where(attribute => attribute.IsNamespaceDeclaration))
            {
                // A default namespace declaration is an attribute named xmlns with no prefix; it
                // is skipped because XPath can only reach a namespace through a prefix.
                if (attribute.Name.LocalName.Equals("xmlns"))
                {
                    continue;
                }

                // The first binding of a prefix wins. Prefixes the caller registered beforehand,
                // such as ns or ccdyn, are never replaced by declarations in the document.
                if (nsMgr.HasNamespace(attribute.Name.LocalName) == false)
                {
                    nsMgr.AddNamespace(attribute.Name.LocalName, attribute.Value);
                }
            }
        }

        /// <summary>
        /// Parse the Supplies from the device.
        /// </summary>
        /// <param name="elementList">XML element list</param>
        /// <param name="elementProductList">Product consumable element list</param>
        /// <param name="mcos">MCOs list</param>
        /// <param name="xPaths">xPath dictionary</param>
        /// <param name="nsMgr">XML Name Space Manager</param>
        /// <param name="response">Collection of MCOs recieved from device</param>
        /// <param name="arrayVal">Supplies helper multidimensinal array</param>
        internal static void ParseSupplies(IEnumerable<XElement> elementList, IEnumerable<XElement> elementProductList, object mcos, Dictionary<string, string> xPaths, XmlNamespaceManager nsMgr, Collection<Mco> response, string[,] arrayVal)
        {
            // The value is the template Supplies MCO's list of sub-MCO templates, which is matched
            // against every element.
            var supplyMcos = mcos as List<Mco>;

            // Each element adds its own entries to response, so the order of the response follows
            // the order of the elements.
            foreach (var element in elementList)
            {
                ParseSupply(element, elementProductList, supplyMcos, xPaths, nsMgr, response, arrayVal);
            }
        }

        /// <summary>
        /// Parse the MCOs and update it with the data from the device.
        /// </summary>
        /// <param name="mcoElement">XML element</param>
        /// <param name="mcoProductList">Product consumable element list</param>
        /// <param name="supplyMcos">List of MCOs</param>
        /// <param name="xPaths">xPath dictionary</param>
        /// <param name="nsMgr">XML Name Space Manager</param>
        /// <param name="response">Collection of MCOs recieved from device</param>
        /// <param name="arrayVal">Supplies helper multidimensinal array</param>
        private static void ParseSupply(XElement mcoElement, IEnumerable<XElement> mcoProductList, List<Mco> supplyMcos, Dictionary<string, string> xPaths, XmlNamespaceManager nsMgr, Collection<Mco> response, string[,] arrayVal)
        {
            // Every template is tried against the same element. A Simple template must have its
            // name as a key in xPaths, or the dictionary lookup throws KeyNotFoundException.
            foreach (var mco in supplyMcos)
            {
                object parsedValue;
                object parsedVal = null;

                if (mco.Type == McoType.Simple)
                {
                    // The path is evaluated relative to mcoElement, so one path serves every
                    // supply element in the list.
                    var valueElement = mcoElement.XPathSelectElement(xPaths[mco.Name], nsMgr);
                    if (valueElement != null)
                    {
                        parsedVal = CustomProcessorHelpers.NormalizeMcoValue(mco.Name, valueElement.Value);
                    }
                }
                else if (mco.Type == McoType.Complex)
                {
                    // A Complex template must carry a ValueType capability; the value chooses the
                    // branch taken in ParseComplexMcoValues.
                    mco.Metadata.Capabilities.TryGetValue("ValueType", out parsedValue);
                    parsedVal = ParseComplexMcoValues(mcoElement, mcoProductList, mco, (ValueType)parsedValue, nsMgr, xPaths, arrayVal);
                }

                // A null result means nothing matched, or the element was a maintenance kit of a
                // type the McoCollection branch rejects. Either way the template leaves no entry.
                if (parsedVal != null)
                {
                    // A fresh MCO is added for each match, carrying the template's metadata and
                    // the parsed value.
                    response.Add(new Mco(mco.Name, parsedVal, mco.Type) { Metadata = mco.Metadata });
                }
            }
        }

        /// <summary>
        /// Builds the value of a complex MCO from mcoElement according to its value type, recursing
        /// for nested complex sub-MCOs. The supplies grid is passed down unchanged. Any value type
        /// other than the three handled returns null.
        /// </summary>
        private static object ParseComplexMcoValues(XElement mcoElement, IEnumerable<XElement> mcoProductElement, Mco mco, ValueType mcoValueType, XmlNamespaceManager nsMgr, Dictionary<string, string> xPaths, string[,] prtSuppliesArray)
        {
            object parsedval = null;

            switch (mcoValueType)
            {
                case ValueType.McoCollectionSet:

                    //The below logic is to remove the namespace information
                    //Example 1: Instead of, /ns4:Supplies/ns4:Supply --> Search directly using /Supply. This approach ensures that, irrespective of the prefix name (i.e "ns7" or "ns4")
                    //we can search directly without using the prefix name
                    //Example 2: Instead of, /ns4:Settings/ns4:MaintenanceInfo/ns4:InstallationDate --> Search directly using /MaintenanceInfo
                    var xPathValue = xPaths[mco.Name];
                    // Keeps only the last step of the configured path. For example
                    // "/mt:Settings/mt:MaintenanceInfo" becomes "mt:MaintenanceInfo", a relative
                    // path that selects children of mcoElement.
                    var searchString = xPathValue.Substring(xPathValue.LastIndexOf('/') + 1);

                    // The prefix is kept in the step, so it must still be registered in nsMgr.
                    var supplyElementList = mcoElement.XPathSelectElements(searchString, nsMgr);

                    var elementList = supplyElementList as List<XElement> ?? supplyElementList.ToList();

                    var result = new Collection<List<Mco>>();
                    // Every matching element is parsed as a McoSet with the same template. The
                    // McoSet branch returns a List<Mco>, which this cast relies on.
                    foreach (var temp in elementList.Select(element => (ParseComplexMcoValues(element, mcoProductElement, mco, ValueType.McoSet, nsMgr, xPaths, prtSuppliesArray)) as List<Mco>))
                    {
                        result.Add(temp);
                    }

                    parsedval = result;
                    break;
                case ValueType.McoCollection:

                    // Four columns per grid row, the same width ProcessSupplies uses for the grid.
                    var noOfSupplies = 4;
                    var row = prtSuppliesArray.GetLength(0);
                    // When the element describes a maintenance kit, only these consumable types
                    // are kept. Any other type discards the whole collection.
                    var conType = new List<string>()
                    {
                        "tray1RollerKit",
                        "tray2RollerKit",
                        "tray3RollerKit",
                        "tray4RollerKit",
                        "tray5RollerKit",
                        "tray6RollerKit",
                        "inkCollectionUnit",
                        "cleaner",
                        "adfMaintKit"
                    };
                    // Holds the grid row chosen at PrtMarkerSuppliesType.
                    // PrtMarkerSuppliesDescription and PrtMarkerColorantValue read it later in the
                    // same call, so those templates must come after PrtMarkerSuppliesType.
                    var references = new string[noOfSupplies];
                    var consumableTypeValue = string.Empty;
                    // Stays "None" until a Markercolor sub-MCO is read. Until then the
                    // product-list match below looks for that literal text.
                    var markerColorValue = "None";
                    var modelNumber = string.Empty;
                    var descMatch = string.Empty;
                    var supplyMcos = mco.Value as List<Mco>;
                    var supplyChildMcoCollection = new Collection<Mco>();
                    // Makes sure the status list is built only once per call, whichever of
                    // StatusList or StatusListJedi comes first.
                    var check = true;

                    // Sub-templates are handled in list order. Values captured from earlier ones
                    // (ConsumableType, Markercolor, ConsumableModelNumber, Description) steer the
                    // later lookups, so the template order matters.
                    foreach (var subMco in supplyMcos)
                    {
                        var subMcoType = (ValueType)subMco.Metadata.Capabilities["ValueType"];

                        // Either key form makes the sub-MCO eligible, but GetXPath chooses which
                        // key is actually read: the bare name under Supply, the prefixed name
                        // elsewhere.
                        if (xPaths.ContainsKey(subMco.Name) || xPaths.ContainsKey(mco.Name + subMco.Name))
                        {
                            var element = mcoElement.XPathSelectElements(GetXPath(mco.Name, subMco.Name, xPaths), nsMgr);
                            // The test runs against the whole serialized element, so any
                            // occurrence of the text MaintenanceKitType triggers it. First() needs
                            // at least one ConsumableType match.
                            if (mcoElement.ToString().Contains("MaintenanceKitType") && subMco.Name.Equals("ConsumableType") &&
                                !conType.Contains(element.First().Value))
                            {
                                // A null collection becomes the return value, and ParseSupply then
                                // adds nothing for this element.
                                supplyChildMcoCollection = null;
                                break;
                            }

                            // A materialized list, so that values from the product usage list can
                            // be appended to it.
                            var elementsList = element as IList<XElement> ?? element.ToList();
                            if (mcoProductElement != null)
                            {
                                // Only these three sub-MCOs also draw values from the product
                                // usage consumables.
                                if (subMco.Name == "Level" ||
                                    subMco.Name == "EstimatedPagesRemaining" ||
                                    subMco.Name == "ApproximatePagesRemaining")
                                {
                                    foreach (
                                        var elementx in mcoProductElement)
                                    {
                                        var subelement = elementx.XPathSelectElements(GetXPath(mco.Name, subMco.Name, xPaths), nsMgr);

                                        foreach (var subElement in subelement as IList<XElement> ?? subelement.ToList())
                                        {
                                            // A product element qualifies when its text contains
                                            // both the captured marker color and the captured
                                            // consumable type, for example "Cyan" and "toner". An
                                            // empty consumable type matches any text.
                                            if (elementx.Value.Contains(markerColorValue) && elementx.Value.Contains(consumableTypeValue))
                                            {
                                                elementsList.Add(subElement);
                                                // Takes at most one matching sub-element from each
                                                // product element.
                                                break;
                                            }
                                        }
                                    }
                                }

                            }

                            var statusList = String.Empty;
                            foreach (var users in elementsList)
                            {
                                if (subMco.Name == "StatusList")
                                {
                                    if (check == true)
                                    {

                                        var toList = new List<string>();
                                        var xmlDocument = EapXDocument.CreateXmlDocument(mcoElement.ToString());
                                        // GetElementsByTagName matches the literal qualified name,
                                        // so the text must use the dd prefix. SelectNodes resolves
                                        // dd through nsMgr instead.
                                        var supElement = xmlDocument?.GetElementsByTagName("dd:ConsumableLifeState");
                                        foreach (var element1 in supElement)
                                        {
                                            foreach (XmlNode element2 in ((XmlNode)element1).SelectNodes("dd:ConsumableState", nsMgr))
                                            {
                                                toList.Add(element2.InnerText);
                                            }
                                        }
                                        // Joins the states into a bracketed list. For example,
                                        // states "ok" and "low" give "[ok,low]".
                                        statusList = "[";
                                        statusList += string.Join(",", toList);
                                        statusList += "]";
                                        // Overwrites the XElement's content so that the
                                        // normalization below reads the list. Clearing check stops
                                        // later matches from rebuilding it.
                                        users.Value = statusList;
                                        check = false;
                                    }
                                }

                                if (subMco.Name == "StatusListJedi")
                                {
                                    if (check == true)
                                    {

                                        var toList = new List<string>();
                                        var xmlDocument = EapXDocument.CreateXmlDocument(mcoElement.ToString());
                                        // Unlike StatusList, this collects every
                                        // dd:ConsumableState anywhere in the element, not only
                                        // those under ConsumableLifeState.
                                        var supElement = xmlDocument?.GetElementsByTagName("dd:ConsumableState");
                                        foreach (XmlNode element1 in supElement)
                                        {
                                            toList.Add(element1.InnerText);
                                        }
                                        statusList = "[";
                                        statusList += string.Join(",", toList);
                                        statusList += "]";
                                        users.Value = statusList;
                                        check = false;
                                    }
                                }

                                // Simple sub-MCOs take the normalized element text. Complex ones
                                // recurse with the matched element as their new context.
                                supplyChildMcoCollection.Add(new Mco(subMco.Name, null, subMco.Type)
                                {
                                    Metadata = subMco.Metadata,
                                    Value =
                                        subMco.Type == McoType.Simple
                                            ? CustomProcessorHelpers.NormalizeMcoValue(subMco.Name, users.Value)
                                            : ParseComplexMcoValues(users, mcoProductElement, subMco, (ValueType)subMco.Metadata.Capabilities["ValueType"], nsMgr, xPaths, prtSuppliesArray)
                                });

                                // The captured values are used by later sub-templates in this same
                                // loop, not by earlier ones.
                                if (subMco.Name == "ConsumableType")
                                {
                                    consumableTypeValue = users.Value;
                                }

                                if (subMco.Name == "Description")
                                {
                                    descMatch = users.Value;
                                }

                                if (subMco.Name == "ConsumableModelNumber")
                                {
                                    modelNumber = users.Value;
                                }

                                // Letter codes become color words so they can be found in product
                                // text and grid colorant text. Any other value, such as "CMYK", is
                                // kept as it is.
                                if (subMco.Name == "Markercolor")
                                {
                                    var value = users.Value;
                                    markerColorValue = value;
                                    if (value != null)
                                        switch (value)
                                        {
                                            case "C":
                                                markerColorValue = "Cyan";
                                                break;
                                            case "M":
                                                markerColorValue = "Magenta";
                                                break;
                                            case "Y":
                                                markerColorValue = "Yellow";
                                                break;
                                            case "K":
                                            // K and OPC both map to Black.
                                            case "OPC":
                                                markerColorValue = "Black";
                                                break;
                                        }
                                }
                            }

                            if (subMco.Name == "CartridgeExpirationDate" && element == null)
                            {
                                object cartridgeExpirationDate = GetCartridgeExpirationDate(subMco, mcoElement, nsMgr);

                                if (cartridgeExpirationDate != null)
                                {
                                    supplyChildMcoCollection.Add(new Mco(subMco.Name, cartridgeExpirationDate, subMco.Type) { Metadata = subMco.Metadata });
                                }
                            }

                            // The grid lookup runs only after a Description has been captured, and
                            // never for a CMYK marker.
                            if (!string.IsNullOrEmpty(descMatch) && markerColorValue != "CMYK")
                            {
                                // Sized to the full grid height. Only the first col rows get
                                // filled.
                                var mappedConsumableTypeData = new string[row, noOfSupplies];

                                // Only grid rows whose type column holds one of these codes are
                                // copied.
                                var consumableTypeList = new List<string>() { "3", "5", "6", "7", "9", "10", "21" };
                                if (subMco.Name == "PrtMarkerSuppliesType")
                                {
                                    // Turns the consumable type into grid type codes. For example,
                                    // "tonerCartridge" gives "21" then "3".
                                    var mappedConsumableTypeRow = MappingForConsumableTypeEnum(consumableTypeValue);
                                    var col = 0;
                                    // Copied rows are grouped in the order of the codes, then in
                                    // grid order within each code. col counts them.
                                    foreach (var j in mappedConsumableTypeRow)
                                    {
                                        for (var i = 0; i < row; i++)
                                        {
                                            if (prtSuppliesArray[i, 0] == j && consumableTypeList.Contains(prtSuppliesArray[i, 0]))
                                            {
                                                mappedConsumableTypeData[col, 0] = prtSuppliesArray[i, 0];
                                                mappedConsumableTypeData[col, 1] = prtSuppliesArray[i, 1];
                                                mappedConsumableTypeData[col, 2] = prtSuppliesArray[i, 2];
                                                mappedConsumableTypeData[col, 3] = prtSuppliesArray[i, 3];
                                                col++;
                                            }
                                        }
                                    }

                                    // Has col rows. When col is 0 its Length is 0, and references
                                    // keeps whatever it held.
                                    var catridgeDetails = new string[col, noOfSupplies];

                                    // Every candidate row that qualifies overwrites row 0, so the
                                    // last qualifying row wins.
                                    for (var i = 0; i < col; i++)
                                    {
                                        if (mappedConsumableTypeData[i, 3] != null)
                                        {
                                            // Rows with a colorant qualify when it contains the
                                            // marker color, ignoring case; for example "Cyan
                                            // Toner" matches "Cyan". The model-number test leads
                                            // to the same copy on both outcomes.
                                            if (mappedConsumableTypeData[i, 0] != null && (mappedConsumableTypeData[i, 3] != null && mappedConsumableTypeData[i, 3].ToLowerInvariant().Contains(markerColorValue.ToLowerInvariant())))
                                            {
                                                if (mappedConsumableTypeData[i, 2].ToLowerInvariant().Contains(modelNumber.ToLowerInvariant()))
                                                {
                                                    catridgeDetails = MappingForCatridgeDetails(catridgeDetails, mappedConsumableTypeData, i);
                                                    catridgeDetails[0, 3] = mappedConsumableTypeData[i, 3];
                                                    continue;
                                                }
                                                catridgeDetails = MappingForCatridgeDetails(catridgeDetails, mappedConsumableTypeData, i);
                                                catridgeDetails[0, 3] = mappedConsumableTypeData[i, 3];
                                                continue;
                                            }
                                        }
                                        else if (mappedConsumableTypeData[i, 0] == "9" || mappedConsumableTypeData[i, 0] == "10")
                                        {
                                            // Type 9 and 10 rows without a colorant are chosen by
                                            // color position instead of by their own index.
                                            if (markerColorValue != "OPC")
                                            {
                                                catridgeDetails = MappingCatridge(catridgeDetails, mappedConsumableTypeData, i, markerColorValue);
                                                catridgeDetails[0, 3] = markerColorValue;
                                                continue;
                                            }
                                            if (mappedConsumableTypeData[i, 0] != null && (mappedConsumableTypeData[i, 2] != null && mappedConsumableTypeData[i, 2].ToLowerInvariant().Contains(modelNumber.ToLowerInvariant())))
                                            {
                                                catridgeDetails = MappingForCatridgeDetails(catridgeDetails, mappedConsumableTypeData, i);
                                                catridgeDetails[0, 3] = markerColorValue;
                                            }
                                        }
                                        else if (mappedConsumableTypeData[i, 0] != null && (mappedConsumableTypeData[i, 2] != null && mappedConsumableTypeData[i, 2].ToLowerInvariant().Contains(modelNumber.ToLowerInvariant())))
                                        {
                                            // Other rows qualify when column 2 contains the model
                                            // number, ignoring case. An empty model number matches
                                            // any non-null column 2.
                                            catridgeDetails = MappingForCatridgeDetails(catridgeDetails, mappedConsumableTypeData, i);
                                            catridgeDetails[0, 3] = markerColorValue;
                                        }
                                    }

                                    // Publishes row 0 of the chosen details into references.
                                    if (catridgeDetails.Length > 0)
                                        for (var i = 0; i < noOfSupplies; i++)
                                        {
                                            references[i] = catridgeDetails[0, i];
                                        }
                                    // Column 0 is converted with Convert.ToInt32, so it must hold
                                    // an integer string. The result is also assigned to the
                                    // template sub-MCO's Value.
                                    if (references[0] != null)
                                    {
                                        subMco.Value = references[0];
                                        var parsedValue = Convert.ToInt32(subMco.Value);
                                        subMco.Value = parsedValue;
                                        var tempMconew = new Mco(subMco.Name, subMco.Value, subMco.Type);
                                        // Integer metadata is supplied only when the new MCO has
                                        // none.
                                        if (tempMconew.Metadata == null)
                                        {
                                            tempMconew.Metadata = ReturnMetadata.GetMetaDataForInteger(tempMconew);
                                        }
                                        supplyChildMcoCollection.Add(tempMconew);
                                    }
                                }

                                if (subMco.Name == "PrtMarkerSuppliesDescription")
                                {
                                    if (references[2] != null)
                                    {
                                        // Column 2 of the chosen row, with surrounding double
                                        // quotes removed, becomes the description value.
                                        subMco.Value = references[2];
                                        subMco.Value = subMco.Value.ToString().Trim('"');
                                        subMco.Value = subMco.Value.ToString().Trim('"');
                                        var tempMconew = new Mco(subMco.Name, subMco.Value, subMco.Type);
                                        if (tempMconew.Metadata == null)
                                        {
                                            tempMconew.Metadata = ReturnMetadata.GetMetaDataForString(tempMconew);
                                        }
                                        supplyChildMcoCollection.Add(tempMconew);
                                    }
                                }
                                if (subMco.Name == "PrtMarkerColorantValue")
                                {
                                    if (references[3] != null)
                                    {
                                        // Column 3 of the chosen row, with surrounding double
                                        // quotes removed, becomes the colorant value.
                                        subMco.Value = references[3];
                                        subMco.Value = subMco.Value.ToString().Trim('"');
                                        subMco.Value = subMco.Value.ToString().Trim('"');
                                        var tempMconew = new Mco(subMco.Name, subMco.Value, subMco.Type);
                                        if (tempMconew.Metadata == null)
                                        {
                                            tempMconew.Metadata = ReturnMetadata.GetMetaDataForString(tempMconew);
                                        }
                                        supplyChildMcoCollection.Add(tempMconew);
                                    }
                                }
                            }
                        }
                    }

                    // Either the gathered child MCOs or null for a rejected maintenance kit.
                    parsedval = supplyChildMcoCollection;
                    break;

                case ValueType.McoSet:

                    var subMcoList = mco.Value as List<Mco>;
                    var mcoCollection = new List<Mco>();
                    foreach (var subMco in subMcoList)
                    {
                        // One element per sub-template. Sub-templates without a match are left out
                        // of the result.
                        var subElement = mcoElement.XPathSelectElement(GetXPath(mco.Name, subMco.Name, xPaths), nsMgr);

                        var tempMco = new Mco(subMco.Name, null, subMco.Type);

                        if (subElement != null)
                        {
                            tempMco.Metadata = subMco.Metadata;

                            if (subMco.Type == McoType.Simple)
                            {
                                // A leaf element gives normalized text. An element with children
                                // is kept as its XML string.
                                tempMco.Value = subElement.HasElements == false
                                    ? CustomProcessorHelpers.NormalizeMcoValue(subMco.Name, subElement.Value)
                                    : subElement.ToString();
                            }
                            else
                            {
                                var valueType = (ValueType)subMco.Metadata.Capabilities["ValueType"];
                                // The recursion keeps mcoElement as its context, not subElement.
                                tempMco.Value = ParseComplexMcoValues(mcoElement, mcoProductElement, subMco, valueType, nsMgr, xPaths, prtSuppliesArray);
                            }

                            mcoCollection.Add(tempMco);
                        }

                        // When the configured path finds nothing, the expiration date is looked
                        // for directly under the element.
                        if (subMco.Name == "CartridgeExpirationDate" && subElement == null)
                        {
                            object cartridgeExpirationDate = GetCartridgeExpirationDate(subMco, mcoElement, nsMgr);

                            if (cartridgeExpirationDate != null)
                            {
                                mcoCollection.Add(new Mco(subMco.Name, cartridgeExpirationDate, subMco.Type) { Metadata = subMco.Metadata });
                            }
                        }
                    }

                    // A List<Mco>, the type the McoCollectionSet branch casts each result to.
                    parsedval = mcoCollection;
                    break;
            }

            return parsedval;
        }

        /// <summary>
        /// Maps a consumable type name to the grid type codes searched for it. Matching is
        /// case-sensitive, and any name not listed gives "1".
        /// </summary>
        private static List<string> MappingForConsumableTypeEnum(string consumableType)
        {
            var mappedRowList = new List<string>();
            {
                switch (consumableType)
                {
                    case "tonerCollectionUnit":
                        mappedRowList.Add("8");
                        mappedRowList.Add("18");
                        break;
                    case "MaintenanceComboKit":
                        mappedRowList.Add("15");
                        break;
                    case "toner":
                        mappedRowList.Add("3");
                        break;
                    case "inkCartridge":
                    case "ink":
                        mappedRowList.Add("5");
                        mappedRowList.Add("6");
                        break;
                    case "fuserOil":
                        mappedRowList.Add("11");
                        break;
                    case "solidWax":
                        mappedRowList.Add("12");
                        break;
                    case "adfMaintKit":
                        mappedRowList.Add("1");
                        break;
                    case "imageCleaningKit":
                        mappedRowList.Add("18");
                        break;
                    case "adfRollerMaintenance":
                        mappedRowList.Add("1");
                        break;
                    case "tonerCartridge":
                        mappedRowList.Add("21");
                        mappedRowList.Add("3");
                        break;
                    case "imageDrum":
                    case "opc":
                        mappedRowList.Add("9");
                        break;
                    case "DocumentFeederKit":
                        mappedRowList.Add("23");
                        break;
                    case "imageRollerKit":
                        mappedRowList.Add("20");
                        mappedRowList.Add("1");
                        break;
                    case "imageTransferKit":
                        mappedRowList.Add("20");
                        break;
                    case "fuser":
                    case "imageFuserKit":
                        mappedRowList.Add("15");
                        break;
                    case "unknown":
                        mappedRowList.Add("2");
                        break;
                    case "wasteToner":
                        mappedRowList.Add("4");
                        break;
                    case "inkRibbon":
                        mappedRowList.Add("7");
                        break;
                    case "wasteInk":
                        mappedRowList.Add("8");
                        break;
                    case "developer":
                        mappedRowList.Add("10");
                        break;
                    case "ribbonWax":
                        mappedRowList.Add("13");
                        break;
                    case "wasteWax":
                        mappedRowList.Add("14");
                        break;
                    case "preventativeMaintenanceKit":
                        mappedRowList.Add("1");
                        break;
                    case "maintenanceCartridge":
                        mappedRowList.Add("1");
                        break;
                    case "stapleCartridge":
                        mappedRowList.Add("32");
                        break;
                    case "maintenanceKit":
                        mappedRowList.Add("1");
                        mappedRowList.Add("15");
                        break;
                    case "printhead":
                    case "introInkSupply":
                    case "introInkCartridge":
                    case "introPrinthead":
                    case "adfPickupRoller":
                    case "trayRoller":
                    case "adfSeparationReverseRoller":
                        mappedRowList.Add("1");
                        break;
                    case "paperTransferBelt":
                        mappedRowList.Add("20");
                        break;
                    case "inkCollectionUnit":
                        mappedRowList.Add("8");
                        break;
                    case "cleaner":
                        mappedRowList.Add("18");
                        break;
                    default:
                        mappedRowList.Add("1");
                        break;
                }
            }

            return mappedRowList;
        }

        /// <summary>
        /// Copies columns 0 to 2 of the given row into row 0 of the details array, in place. The
        /// caller sets column 3.
        /// </summary>
        private static string[,] MappingForCatridgeDetails(string[,] catridgeDetails, string[,] mappedConsumableTypeData, int row)
        {
            catridgeDetails[0, 0] = mappedConsumableTypeData[row, 0];
            catridgeDetails[0, 1] = mappedConsumableTypeData[row, 1];
            catridgeDetails[0, 2] = mappedConsumableTypeData[row, 2];
            return catridgeDetails;
        }
        /// <summary>
        /// Like MappingForCatridgeDetails, but Black, Cyan, Magenta and Yellow select rows 0 to 3.
        /// Any other color keeps the row that was passed in.
        /// </summary>
        private static string[,] MappingCatridge(string[,] catridgeDetails, string[,] mappedConsumableTypeData, int row, string color)
        {
            if (color != null)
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

            // The chosen row indexes the mapped rows, not the original grid.
            catridgeDetails[0, 0] = mappedConsumableTypeData[row, 0];
            catridgeDetails[0, 1] = mappedConsumableTypeData[row, 1];
            catridgeDetails[0, 2] = mappedConsumableTypeData[row, 2];
            return catridgeDetails;
        }
        /// <summary>
        /// Under Supply the child name is the key. Otherwise the parent name is prefixed: parent
        /// "Capacity" and child "MaxCapacity" read key "CapacityMaxCapacity". A missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private static string GetXPath(string parentMcoName, string childMcoName, Dictionary<string, string> xPaths)
        {
            return parentMcoName == "Supply" ? xPaths[childMcoName] : xPaths[parentMcoName + childMcoName];
        }

        private static object GetCartridgeExpirationDate(Mco subMco, XElement mcoElement, XmlNamespaceManager nsMgr)
        {
            object cartridgeExpirationDate = null;

            // A relative lookup that relies on the dd prefix being registered in nsMgr from the
            // document's declarations.
            var subElement = mcoElement.XPathSelectElement("dd:ExpirationDate", nsMgr);
            if (subElement != null)
            {
                cartridgeExpirationDate = subElement.HasElements == false
                    ? CustomProcessorHelpers.NormalizeMcoValue(subMco.Name, subElement.Value)
                    : subElement.ToString();
            }

            return cartridgeExpirationDate;
        }

        /// <summary>
        /// For each parsed supply, adds CartridgePagesPrinted as maximum capacity minus estimated
        /// pages remaining, borrowing metadata from the template.
        /// </summary>
        internal static void UpdateCartridgePagesPrinted(Mco suppliesMco, Collection<Mco> response)
        {
            // Takes the CartridgePagesPrinted template from the first entry of the Supplies
            // template. Single throws unless exactly one exists.
            var cartridgeCounterArgMco = (((suppliesMco.Value as IEnumerable<Mco>).First()).Value as IEnumerable<Mco>).Where(mco => mco.Name == "CartridgePagesPrinted").Single();

            foreach (var suppliesItem in response)
            {
                // Each response entry is expected to hold the Collection<Mco> built by the
                // McoCollection branch.
                var subValue = suppliesItem.Value as Collection<Mco>;

                var capacity = 0;
                var capacityMco = subValue.Where(x => x.Name == "Capacity").SingleOrDefault();

                if (capacityMco != null)
                {
                    var subCapacityMco = capacityMco.Value as List<Mco>;
                    if (subCapacityMco != null)
                    {
                        var maxCapacityMco = subCapacityMco.Where(x => x.Name == "MaxCapacity").SingleOrDefault();
                        // MaxCapacity must parse as an integer. A missing Capacity or MaxCapacity
                        // counts as 0.
                        capacity = maxCapacityMco != null ? int.Parse(maxCapacityMco.Value.ToString()) : 0;
                    }
                }

                var estimatedPagesRemainingMco = subValue.Where(x => x.Name == "EstimatedPagesRemaining").SingleOrDefault();
                var estimatedPagesRemaining = estimatedPagesRemainingMco != null ? int.Parse(estimatedPagesRemainingMco.Value.ToString()) : 0;

                // For example, capacity 10000 and 2500 pages remaining add 7500. When capacity is
                // not greater, nothing is added.
                if (capacity > estimatedPagesRemaining)
                {
                    subValue.Add(new Mco("CartridgePagesPrinted", null, McoType.Simple) { Value = (capacity - estimatedPagesRemaining), Metadata = cartridgeCounterArgMco.Metadata });
                }
            }
        }

        /// <summary>
        /// Process Supplies
        /// </summary>
        /// <param name="deviceUsageValue">String value containing the DeviceUsage MCO</param>
        /// <param name="mcoResponse">MCO response object containing the list of MCOs</param>
        internal static void ProcessSupplies(string deviceUsageValue, McoDeviceResponse mcoResponse, Dictionary<string, string> maintenanceInfoSubMcosXPaths, Dictionary<string, string> consumableInfoSubMcosXPaths)
        {
            // Collects entries from both the maintenance and the consumable parse, in that order.
            var response = new Collection<Mco>();
            XmlNamespaceManager nsMgr = null;
            Mco prtSupplies = null;
            var numOfSupplies = 0;
            // Grid width. It must match the four columns read in the McoCollection branch.
            var numOfOidValues = 4;

            // A grid with zero rows stays in use when no PrtMarkerSupplies value can be flattened.
            string[,] tonerUsage = new string[numOfSupplies, numOfOidValues];

            Mco suppliesOid = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "PrtMarkerSupplies");
            if (suppliesOid != null)
            {
                // Both the row count and the grid are replaced by reference.
                CreateSuppliesOid(ref numOfSupplies, numOfOidValues, ref tonerUsage, suppliesOid);
            }

            Mco supplies = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "Supplies");

            if (supplies != null)
            {
                // The processor name chooses the template family: the DL processor uses the laser
                // family, and any other non-null name uses the ink family.
                var processorName = supplies.CustomProcessors?.McoResponseProcessorName;

                if (processorName != null && processorName.Equals("Supplies.SuppliesMcoResponseProcessorForDL"))
                {
                    prtSupplies =
                        McoHelper.GetMcos(
                                McoCommonLib.MCObjectModel.MCFamily.DistributedEnterpriseLaserMfp)
                            .Single(m =>
                                m.Name.Equals("Supplies"));
                }
                else if (processorName != null)
                {
                    prtSupplies =
                        McoHelper.GetMcos(
                                McoCommonLib.MCObjectModel.MCFamily.DistributedEnterpriseInkMfp)
                            .Single(m =>
                                m.Name.Equals("Supplies"));
                }
            }

            // SingleOrDefault throws if more than one response carries this name.
            Mco deviceUsage = mcoResponse.McoResponses.Keys.SingleOrDefault(x => x.Name == "DeviceUsageCountersForSupplies");

            Mco suppliesDeviceUsageMcoResponse = mcoResponse.McoResponses.Keys.SingleOrDefault(x => x.Name == "Supplies");

            // Without usage counters, Supplies is reported as not supported by firmware and
            // nothing else is changed.
            if (deviceUsage == null)
            {
                mcoResponse.UpdateMcoResponse(suppliesDeviceUsageMcoResponse, new McoResponseResult() { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.NotSupportedByFirmware });
                return;
            }

            //get if usage counter value is not null

            if (deviceUsage.Value != null)
            {
                // Every extraction call replaces nsMgr. The manager in effect for a parse is the
                // one built by the most recent call.
                var consumableConfigTicket = GetConsumableConfigTicketFromUsageCollection(deviceUsage.Value.ToString(), ref nsMgr, "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:ConsumableConfig", "/ccdyn:ConsumableConfigDyn");
                consumableConfigTicket?.XPathSelectElements("/ccdyn:ConsumableConfigDyn/ccdyn:ProductConsumableInfo/ccdyn:SupportedConsumables/ccdyn:SupportedConsumable", nsMgr);
                // ConsumableInfo elements are the supply entries parsed below.
                var consumableSubUnit = consumableConfigTicket?.XPathSelectElements("/ccdyn:ConsumableConfigDyn/ccdyn:ConsumableInfo", nsMgr);

                // The maintenance settings document, parsed with its own XPath map.
                var maintenanceSettings = GetConsumableConfigTicketFromUsageCollection(deviceUsage.Value.ToString(), ref nsMgr, "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:MaintenanceSettings", "/mt:Settings");
                if (maintenanceSettings != null)
                {
                    var maintenanceSelectedElement = maintenanceSettings.XPathSelectElements("/mt:Settings/mt:MaintenanceInfo", nsMgr);
                    if (maintenanceSelectedElement != null && maintenanceSelectedElement.Count() > 0)
                    {
                        // Maintenance entries go into response first and take no product list.
                        ParseSupplies(maintenanceSelectedElement, null, prtSupplies?.Value, maintenanceInfoSubMcosXPaths, nsMgr, response, tonerUsage);
                    }
                }

                // Returns null when ProductUsage is missing, which leaves the product list null.
                var supplyElementValueList = GetConsumableConfigTicketFromUsageCollection(deviceUsage.Value.ToString(), ref nsMgr, "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:ProductUsage", "/pudyn:ProductUsageDyn")?.XPathSelectElements("/pudyn:ProductUsageDyn/pudyn:ConsumableSubunit/pudyn:Consumable", nsMgr);

                // By this point nsMgr comes from the ProductUsage extraction, so the consumable
                // paths resolve with its prefixes.
                if (consumableSubUnit != null && consumableSubUnit.Count() > 0)
                {
                    ParseSupplies(consumableSubUnit, supplyElementValueList, prtSupplies?.Value, consumableInfoSubMcosXPaths, nsMgr, response, tonerUsage);
                }
            }

            // The collected entries replace the Supplies value and are reported as success, even
            // when none were found.
            if (suppliesDeviceUsageMcoResponse != null)
            {
                suppliesDeviceUsageMcoResponse.Value = response;
                mcoResponse.UpdateMcoResponse(suppliesDeviceUsageMcoResponse, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            }

            // The usage-counter response only feeds this parse and is removed afterwards.
            mcoResponse.RemoveMcoResponse(deviceUsage);
        }

        /// <summary>
        /// Flattens each PrtMarkerSupplies row into one grid row of string values, in the order of
        /// its sub-MCOs.
        /// </summary>
        private static void CreateSuppliesOid(ref int numOfSupplies, int numOfOidValues, ref string[,] suppliesHelperArray, Mco suppliesOid)
        {
            // Any other value shape leaves the count and the grid untouched.
            if (!(suppliesOid?.Value is Collection<List<Mco>> suppliesOidValues))
            {
                return;
            }
            var templatesModified = new Collection<List<Mco>>();
            foreach (var suppliesAttribute in suppliesOidValues)
            {
                var tempsup = new List<Mco>();
                foreach (var suppliesInstance in suppliesAttribute)
                {
                    // PrtMarkerIndex is dropped, so the remaining entries fill columns 0 onward.
                    if (suppliesInstance.Name != "PrtMarkerIndex")
                    {
                        tempsup.Add(suppliesInstance);
                    }
                }
                templatesModified.Add(tempsup);
            }

            if (templatesModified != null)
            {
                numOfSupplies = templatesModified.Count();
                // One row per supplies entry, each numOfOidValues wide.
                suppliesHelperArray = new string[numOfSupplies, numOfOidValues];
                if (numOfSupplies > 0 && numOfOidValues > 0)
                {
                    var i = 0;
                    foreach (var tempTemplate in templatesModified)
                    {
                        var j = 0;
                        foreach (var tempelements in tempTemplate)
                        {
                            // Surrounding quotes are removed, so "\"Black Cartridge\"" is stored
                            // as Black Cartridge.
                            suppliesHelperArray[i, j] = (tempelements?.Value.ToString().Trim('"').Trim('"')).ToString();
                            j++;
                        }
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Pulls an XML document embedded as text inside the usage collection and returns the
        /// element at childXpath as a standalone document, or null when rootXpath finds nothing.
        /// </summary>
        private static XDocument GetConsumableConfigTicketFromUsageCollection(string deviceUsageValue, ref XmlNamespaceManager nsMgr, string rootXpath, string childXpath)
        {
            XElement supplyValue = null;

            using (var xmlReader = XmlReader.Create(new StringReader(deviceUsageValue)))
            {
                var doc = XDocument.Load(xmlReader);

                // A new manager is built on each call and handed back through ref.
                if (xmlReader.NameTable != null)
                    nsMgr = new XmlNamespaceManager(xmlReader.NameTable);

                // ns binds to the URI "UsageCollection" so the rootXpath steps resolve.
                nsMgr.AddNamespace("ns", "UsageCollection");
                // ccdyn is bound before the inner declarations are read, so for ProductUsage a
                // ccdyn declaration in the document cannot replace it.
                if (rootXpath == "/ns:UsageCollection/ns:Asset/ns:Result/ns:LEDMUsage/ns:ProductUsage")
                    nsMgr.AddNamespace("ccdyn", "UsageCollection");
                var rootElement =
                    doc.XPathSelectElement(rootXpath, nsMgr);
                if (rootElement != null)
                {
                    // The root element's text content is itself an XML document and is parsed a
                    // second time.
                    var xdoc = XDocument.Load(new StringReader(rootElement.Value));
                    // Adds the inner document's prefixes, such as those used in childXpath, to the
                    // same manager.
                    CreateNamespaceManagerFromDocument(xdoc, nsMgr);

                    supplyValue =
                        xdoc.XPathSelectElement(childXpath, nsMgr);
                }
                else
                {
                    // A missing root returns null, which callers handle with null-conditional
                    // access.
                    return null;
                }
                // Re-rooting at the child lets callers use absolute paths that start at that
                // element.
                return XDocument.Load(new StringReader(supplyValue.ToString()));
            }
        }
    }
}
