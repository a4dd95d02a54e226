/*
 * Builds the Supplies MCO for a device response from three earlier results: a marker-supplies
 * table, a manufacturer value and an XML usage-counter document. ProcessSupplies flattens the
 * marker-supplies rows into a four-column string table, reads the manufacturer text, then loads
 * the XML and passes each TonerInfo and Consumable element through ParseSupplies and ParseSupply,
 * which turn each entry of the Supplies definition list into an output MCO. Complex entries
 * recurse through ParseComplexMcoValues and HandleComplexMcoValue, where the table supplies the
 * type, description and colorant values of a matching row. Results accumulate in the
 * supplyResponse field and become the Supplies value, after which the usage-counter and
 * manufacturer entries are removed from the response.
 */
namespace McoTranslation.CustomProcessors.Supplies
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath; 
    using MelteRo;
    using McoTranslation.Message;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Utility;
    using static EapNetworkLib.EapLog;
    using Json = McoCommonLib.MCObjectModel;

    /// <summary>
    /// MCO response for supplies mco for OZ
    /// </summary>
    public class SuppliesMcoResponseProcessorForOz : McoResponseProcessor
    {
        /// <summary>
        /// Variable for xml Namespace.
        /// </summary>
        private XNamespace xNameSpace;

        /// <summary>
        /// Variable for XmlNamespaceManager
        /// </summary>
        private System.Xml.XmlNamespaceManager nsMgr;

        /// <summary>
        /// Variable for MCO Collection.
        /// </summary>
        private Collection<Mco> supplyResponse = new Collection<Mco>();

        /// <summary>
        /// Initializes a new instance of the SuppliesMcoResponseProcessorForOz class.
        /// </summary>
        /// <param name="mcoResponse">Mco Response.</param>
        /// <param name="operationType">Operation type.</param>
        public SuppliesMcoResponseProcessorForOz(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Override the Process method with specific implementation for Supplies
        /// </summary>
        /// <param name="mcoName">MCO item</param>
        /// <returns>Returns Process methods result</returns>
        public override bool Process(string mcoName)
        {
            // Any exception from ProcessSupplies becomes a false result after logging; a normal
            // return, including the not-supported and failed outcomes recorded on the response,
            // yields true.
            try
            {
                this.ProcessSupplies(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                // ProcessSupplies has its own catch around the parsing, so failures that reach
                // here come from its set-up, for example a missing marker-supplies list making the
                // foreach throw, or McoHelper not returning exactly one Supplies definition for
                // Single.
                McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Process Supplies
        /// </summary>
        /// <param name="mcoName">mco name</param>
        private void ProcessSupplies(string mcoName)
        {
            // The description table starts with zero rows and is reallocated once the number of
            // marker-supply rows is known; its four columns hold the cells of each row after the
            // index cell is dropped.
            int rows = 0;
            int columns = 4;
            string[,] prtSuppliesDescriptionArray = new string[rows, columns];
            string prtManufactuer = string.Empty;
            // FirstOrDefault yields null when the device response has no entry of that name; the
            // null-conditional and the ternary below turn these into a null list and an
            // empty-string manufacturer value.
            Mco prtMarkerSuppliesMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => (mco.Name == "PrtMarkerSupplies"));
            Mco prtManufacturerMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => (mco.Name == "ManufacturerSupplies"));
            var supplyResponses = prtMarkerSuppliesMco?.Value as Collection<System.Collections.Generic.List<Mco>>;
            object manufacturerSupply = prtManufacturerMco != null ? prtManufacturerMco.Value : string.Empty;
            // SingleOrDefault over key/value pairs returns a default pair whose Key is null when
            // nothing matches, which is how a missing usage-counter result reaches the
            // not-supported branch; more than one match throws.
            Mco deviceUsageForSupplies = this.mcoResponse.McoResponses.SingleOrDefault(a => a.Key.Name.Equals("DeviceUsageCountersForSupplies")).Key;
            // The definition list that drives parsing comes from the EnterpriseLegacyMfp family,
            // while suppliesDefinition is the response's own Supplies entry that receives the
            // result.
            Mco suppliesMcoList = McoHelper.GetMcos(MCFamily.EnterpriseLegacyMfp).Single(m => m.Name.Equals("Supplies"));
            Mco suppliesDefinition = this.mcoResponse.McoResponses.SingleOrDefault(a => a.Key.Name.Equals("Supplies")).Key;
            // The string converts implicitly to an XNamespace; ParseSupply and
            // HandleComplexMcoValue prefix element names with it, so it must be set before any
            // parsing and must match the URI bound to the ns prefix below.
            this.xNameSpace = "UsageCollection";
            Collection<System.Collections.Generic.List<Mco>> prtMarkerSuppliesArray = new Collection<System.Collections.Generic.List<Mco>>();
            System.Collections.Generic.List<Mco> mcoList = new System.Collections.Generic.List<Mco>();
            // Copies each marker-supply row without its PrtMarkerIndex cell, so a five-cell row
            // that includes the index becomes four cells that fill the table columns in their list
            // order.
            foreach (var itemList in supplyResponses)
                {
                    mcoList = new System.Collections.Generic.List<Mco>();
                    foreach (var item in itemList)
                       if(item.Name!= "PrtMarkerIndex")
                       {
                            mcoList.Add(item);
                       }
                    prtMarkerSuppliesArray.Add(mcoList);
                 }
           
            try
            {
                if (prtMarkerSuppliesArray != null)
                {
                    // Each pass assigns the same count, so rows ends as the number of
                    // marker-supply rows, or stays 0 when there are none.
                    foreach (var item in prtMarkerSuppliesArray)
                    {
                        rows = prtMarkerSuppliesArray.Count();
                    }
                    prtSuppliesDescriptionArray = new string[rows, columns];
                    int rowIndex = 0;
                    // The nested loops run their bodies once: the inner foreach walks every row
                    // and cell itself, advancing rowIndex per row and columnInd per cell, and the
                    // two breaks stop the while loops from repeating. For two rows of four cells,
                    // rows is 2 and all eight slots are filled.
                    while (rowIndex < rows)
                    {
                        int columnInd = 0;
                        while (columnInd < columns)
                        {
                            foreach (var completeCell in prtMarkerSuppliesArray)
                            {
                                foreach (var cell in completeCell)
                                {
                                    // Later matching uses the columns this way: column 0 is
                                    // compared with supply-type codes, column 1 with a color or a
                                    // color digit, column 2 with the model number and becomes the
                                    // description, and column 3 becomes the colorant. A null cell
                                    // value makes ToString throw, and a fifth cell overruns the
                                    // column range; both end in the catch below.
                                    prtSuppliesDescriptionArray[rowIndex, columnInd] = cell.Value.ToString();
                                    columnInd++;
                                }

                                rowIndex++;
                                columnInd = 0;
                            }

                            break;
                        }

                        break;
                    }
                }

                // The manufacturer value is enumerated as a sequence of MCOs and only the last
                // one's value is kept; the empty string set when no manufacturer entry exists
                // skips this step.
                var value = manufacturerSupply != null ? manufacturerSupply.ToString() : null;
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (var individualValue in manufacturerSupply as System.Collections.IEnumerable)
                    {
                        prtManufactuer = (individualValue as Mco).Value.ToString();
                    }
                }

                // Without usage counters there is nothing to parse, so Supplies is marked as not
                // supported by firmware and the manufacturer entry is left in the response.
                if (deviceUsageForSupplies == null)
                {
                    this.mcoResponse.UpdateMcoResponse(suppliesDefinition, new McoResponseResult() { ResultCode = McoResultCode.McoNotSupported, ResultReason = McoResultReason.NotSupportedByFirmware });
                    return;
                }
                // The usage counters arrive as an XML string; a null or empty value records
                // Supplies as failed with no value present instead of parsing.
                var mcoResponse = deviceUsageForSupplies.Value != null ? deviceUsageForSupplies.Value.ToString() : null;
                if (!string.IsNullOrEmpty(mcoResponse))
                {
                    var reader = XmlReader.Create(new StringReader(mcoResponse));
                    var document = XDocument.Load(reader);
                    // The namespace manager reuses the reader's name table and binds the ns prefix
                    // to the UsageCollection namespace, which the XPath expressions need because
                    // every step of the path is namespace-qualified.
                    this.nsMgr = new XmlNamespaceManager(reader.NameTable);
                    this.nsMgr.AddNamespace("ns", "UsageCollection");

                    // TonerInfo and Consumable elements share the same parent path; each kind is
                    // parsed with its own name-to-XPath map from SuppliesConstants.
                    var tonerOrInkList = document.XPathSelectElements("/ns:UsageCollection/ns:Asset/ns:Result/ns:Usage/ns:TonerInfo", this.nsMgr);
                    var consumableList = document.XPathSelectElements("/ns:UsageCollection/ns:Asset/ns:Result/ns:Usage/ns:Consumable", this.nsMgr);

                    if (tonerOrInkList != null && tonerOrInkList.Count() > 0)
                    {
                        // Toner elements are parsed before consumables, so their MCOs come first
                        // in supplyResponse.
                        this.ParseSupplies(tonerOrInkList, suppliesMcoList.Value, SuppliesConstants.TonerXPaths, prtSuppliesDescriptionArray, prtManufactuer);
                    }

                    if (consumableList != null && consumableList.Count() > 0)
                    {
                        this.ParseSupplies(consumableList, suppliesMcoList.Value, SuppliesConstants.ConsumableXPaths, prtSuppliesDescriptionArray, prtManufactuer);
                    }
                    // supplyResponse is only appended to, so this value holds everything produced
                    // by the toner and consumable passes; a later call on the same instance would
                    // add to what is already there.
                    suppliesDefinition.Value = this.supplyResponse;
                    this.mcoResponse.UpdateMcoResponse(suppliesDefinition, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
                    // The usage-counter and manufacturer results are removed because their data
                    // now lives in the Supplies value; the marker-supplies entry is not removed
                    // here.
                    this.mcoResponse.RemoveMcoResponse(deviceUsageForSupplies);
                    this.mcoResponse.RemoveMcoResponse(prtManufacturerMco);
                }
                else
                {
                    this.mcoResponse.UpdateMcoResponse(suppliesDefinition, new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ValueNotPresent });
                    this.mcoResponse.RemoveMcoResponse(deviceUsageForSupplies);
                    this.mcoResponse.RemoveMcoResponse(prtManufacturerMco);
                }
            }
            catch (Exception ex)
            {
                // Errors while parsing are logged but not rethrown, so Process still returns true
                // and Supplies keeps whatever result it had before this call.
                McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
            }
        }

        /// <summary>
        /// Parses the supply.
        /// </summary>
        /// <param name="tonerList">The toner list.</param>
        /// <param name="mcos">The mco value</param>
        /// <param name="xPathMap">The x path map.</param>
        /// <param name="suppliesArray">The supplies array.</param>
        /// <param name="manufactuerArray">The manufactuer array.</param>
        private void ParseSupplies(IEnumerable<XElement> tonerList, object mcos, Dictionary<string, Tuple<OzXpathType, string>> xPathMap, string[,] suppliesArray, string manufactuerArray)
        {
            // mcos is the Supplies definition value, used as a list of definition MCOs; each one
            // yields one output MCO per XML element.
            List<Mco> supplyMcos = mcos as List<Mco>;

            // For N elements and D definitions, N times D MCOs are appended to supplyResponse.
            foreach (XElement toner in tonerList)
            {
                this.ParseSupply(toner, supplyMcos, xPathMap, suppliesArray, manufactuerArray);
            }
        }

        /// <summary>
        /// Parses the complex mco values
        /// </summary>
        /// <param name="toner">The toner.</param>
        /// <param name="supplyMcos">The supply MCOS.</param>
        /// <param name="xPathMap">The x path map.</param>
        /// <param name="suppliesArray">The supplies array.</param>
        /// <param name="manufactuerArray">The manufactuer array.</param>
        private void ParseSupply(XElement toner, List<Mco> supplyMcos, Dictionary<string, Tuple<OzXpathType, string>> xPathMap, string[,] suppliesArray, string manufactuerArray)
        {
            // Each definition adds one output MCO carrying the definition's metadata, with a null
            // value when nothing is found or the type is neither simple nor complex.
            foreach (Mco supplyMco in supplyMcos)
            {
                object capabilityBag;
                object finalValue = null;

                if (supplyMco.Type == McoType.Simple)
                {
                    // The indexer throws KeyNotFoundException when the map has no entry for the
                    // definition name, which ends the whole parse in ProcessSupplies' catch.
                    var map = xPathMap[supplyMco.Name];
                    XElement element = null;
                    if (map.Item1 == OzXpathType.Element)
                    {
                        // Element lookups use the UsageCollection namespace; a missing child
                        // leaves finalValue null.
                        element = toner.Element(this.xNameSpace + map.Item2);
                    }
                    else
                    {
                        // Attribute lookups take no namespace; an absent attribute makes Attribute
                        // return null, and reading its Value then throws.
                        finalValue = CustomProcessorHelpers.NormalizeMcoValue(supplyMco.Name, toner.Attribute(map.Item2).Value);
                    }

                    if (element != null)
                    {
                        finalValue = CustomProcessorHelpers.NormalizeMcoValue(supplyMco.Name, element.Value);
                    }
                }
                else if (supplyMco.Type == McoType.Complex)
                {
                    // TryGetValue leaves capabilityBag null when the capability is missing, and
                    // unboxing null in the enum cast throws.
                    supplyMco.Metadata.Capabilities.TryGetValue("ValueType", out capabilityBag);
                    finalValue = this.ParseComplexMcoValues(toner, supplyMco, (Json.ValueType)capabilityBag, xPathMap, suppliesArray, manufactuerArray);
                }

                this.supplyResponse.Add(new Mco(supplyMco.Name, finalValue, supplyMco.Type) { Metadata = supplyMco.Metadata });
            }
        }

        /// <summary>
        /// This method will parse the Mco Complex Values
        /// </summary>
        /// <param name="mcoElement">complex Mco element</param>
        /// <param name="mco">Complex Mco</param>
        /// <param name="mcoValueType">Complex Mco Value Type</param>
        /// <param name="xPathMap">The x path map</param>
        /// <param name="suppliesArray">The supplies array.</param>
        /// <param name="manufactuerArray">The manufactuer array.</param>
        /// <returns>Returns Mco value</returns>
        private object ParseComplexMcoValues(XElement mcoElement, Mco mco, Json.ValueType mcoValueType, Dictionary<string, Tuple<OzXpathType, string>> xPathMap, string[,] suppliesArray, string manufactuerArray)
        {
            object finalValue = null;
            // McoCollection and McoSet differ only in the container passed to
            // HandleComplexMcoValue, a Collection or a List; any other value type returns null.
            switch (mcoValueType)
            {
                case Json.ValueType.McoCollection:
                    Collection<Mco> mcoCollection = new Collection<Mco>();
                    this.HandleComplexMcoValue(mcoElement, mco, mcoValueType, xPathMap, mcoCollection, suppliesArray, manufactuerArray);
                    finalValue = mcoCollection;
                    break;
                case Json.ValueType.McoSet:
                    List<Mco> list = new List<Mco>();
                    this.HandleComplexMcoValue(mcoElement, mco, mcoValueType, xPathMap, list, suppliesArray, manufactuerArray);
                    finalValue = list;
                    break;
                // McoCollectionSet builds one McoSet list per matching child element, so one XML
                // element can yield several rows of child values.
                case Json.ValueType.McoCollectionSet:
                    Tuple<OzXpathType, string> collectionXPath = null;
                    IEnumerable<XElement> collectionElements = null;
                    Collection<List<Mco>> paperTypeOrInputSource = new Collection<List<Mco>>();
                    if (xPathMap.ContainsKey(mco.Name))
                    {
                        collectionXPath = xPathMap[mco.Name];
                        // Elements gets the mapped name as a plain XName, so these children are
                        // matched without the UsageCollection namespace, unlike the lookups that
                        // prefix xNameSpace. Without a map entry the result stays an empty
                        // collection.
                        collectionElements = mcoElement.Elements(collectionXPath.Item2);
                    }

                    if (collectionElements != null)
                    {
                        // Each child element is parsed with the same definition but as a McoSet,
                        // so its properties come from that child rather than from mcoElement.
                        foreach (var list1 in collectionElements.ToList().Select(element => this.ParseComplexMcoValues(element, mco, Json.ValueType.McoSet, xPathMap, suppliesArray, manufactuerArray) as List<Mco>))
                        {
                            paperTypeOrInputSource.Add(list1);
                        }
                    }

                    finalValue = paperTypeOrInputSource;
                    break;
            }

            return finalValue;
        }

        /// <summary>
        /// This method parse the complex mco values
        /// </summary>
        /// <param name="mcoElement">complex Mco element</param>
        /// <param name="mco">Complex Mco</param>
        /// <param name="mcoValueType">Complex Mco Value Type</param>
        /// <param name="xPathMap">The x path map.</param>
        /// <param name="mcoCollection">mco collection</param>
        /// <param name="prtSuppliesArray">The supplies array.</param>
        /// <param name="prtManufactuer">The manufactuer array.</param>
        private void HandleComplexMcoValue(XElement mcoElement, Mco mco, Json.ValueType mcoValueType, Dictionary<string, Tuple<OzXpathType, string>> xPathMap, ICollection<Mco> mcoCollection, string[,] prtSuppliesArray, string prtManufactuer)
        {
            // These locals carry state across the child-property loop: consumableType,
            // prtMarkerColor and prtModelNumber are captured from earlier children, and
            // suppliesForRows keeps the row chosen for PrtMarkerSuppliesType for the description
            // and colorant children that follow. The order of children in the definition therefore
            // decides what each later child sees.
            int columns = 4;
            int rows = prtSuppliesArray.GetLength(0);
            string[] suppliesForRows = new string[columns];
            System.Collections.Generic.List<string> typeOfSupply = new System.Collections.Generic.List<string>();
            string consumableType = string.Empty;
            // prtMarkerColor starts as None, so before a Markercolor child is read the color tests
            // look for that text.
            string prtMarkerColor = "None";
            string prtModelNumber = string.Empty;
            var mcoList = mco.Value as System.Collections.Generic.List<Mco>;
            XElement element = null;
            Tuple<OzXpathType, string> propertyXPath = null;

            // Each child definition adds zero, one or more MCOs to mcoCollection; an
            // element-mapped child whose element is missing adds nothing.
            foreach (var childProperty in mcoList)
            {
                var mcoResultModified = new Mco(childProperty.Name, null, childProperty.Type);
                // An element-mapped ConsumableType is not read from XML: it is reported as
                // tonerCartridge, and the supply-type lookup then uses the toner codes.
                if (childProperty.Name == "ConsumableType" && xPathMap[childProperty.Name].Item1 == OzXpathType.Element)
                {
                    mcoResultModified.Value = "tonerCartridge";
                    mcoResultModified.Metadata = childProperty.Metadata;
                    mcoCollection.Add(mcoResultModified);
                    consumableType = "toner";
                }
                else if (childProperty.Type == McoType.Simple)
                {
                    // Every simple child needs an entry in xPathMap, since the indexer throws
                    // otherwise.
                    propertyXPath = xPathMap[childProperty.Name];
                    if (propertyXPath.Item1 == OzXpathType.Element)
                    {
#pragma warning disable RCS1030
                        element = mcoElement.Element(this.xNameSpace + propertyXPath.Item2);
#pragma warning restore RCS1030
                        if (element != null)
                        {
                            mcoResultModified.Metadata = childProperty.Metadata;
                            mcoResultModified.Value = CustomProcessorHelpers.NormalizeMcoValue(childProperty.Name, element?.Value);
                            mcoCollection.Add(mcoResultModified);
                            // Model number and marker color read here later narrow which table row
                            // is chosen.
                            if (childProperty.Name == "ConsumableModelNumber")
                            {
                                prtModelNumber = mcoResultModified.Value.ToString();
                            }

                            if (childProperty.Name == "Markercolor")
                            {
                                prtMarkerColor = mcoResultModified.Value.ToString();
                            }
                        }
                    }
                    else
                    {
                        mcoResultModified.Metadata = childProperty.Metadata;
                        // Attribute-mapped children are always added, using a null-safe read of
                        // the attribute, and can set consumableType and the marker color.
                        mcoResultModified.Value = CustomProcessorHelpers.NormalizeMcoValue(childProperty.Name, mcoElement?.Attribute(propertyXPath.Item2)?.Value);

                        if (childProperty.Name == "ConsumableType")
                        {
                            consumableType = mcoResultModified.Value.ToString();
                        }

                        if (childProperty.Name == "Markercolor")
                        {
                            prtMarkerColor = mcoResultModified.Value.ToString();
                        }

                        mcoCollection.Add(mcoResultModified);
                    }

                    // When manufacturer text was found, ManufactureName gets an extra MCO holding
                    // it, after any value read from XML for the same name; when that MCO has no
                    // metadata, string metadata is generated.
                    if (childProperty.Name == "ManufactureName" && !string.IsNullOrEmpty(prtManufactuer))
                    {
                        // Strips the listed character codes and surrounding whitespace from both
                        // ends of the manufacturer text; because the parameter itself is
                        // reassigned, later children in this call see the trimmed text.
                        prtManufactuer = prtManufactuer.Trim((char)1);
                        prtManufactuer = prtManufactuer.Trim((char)21);
                        prtManufactuer = prtManufactuer.Trim();
                        var trim = new[] { (char)253, (char)232 };
                        prtManufactuer = prtManufactuer.Trim(trim);
                        mcoResultModified = new Mco(childProperty.Name, (string)prtManufactuer, childProperty.Type);
                        if (mcoResultModified.Metadata == null)
                        {
                            mcoResultModified.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForString(mcoResultModified);
                        }

                        mcoCollection.Add(mcoResultModified);
                    }

                    // Scratch table for the candidate rows of the current supply type, sized like
                    // the full table so every matching row fits.
                    var prtMarkerSuppliesArray = new string[rows, columns];

                    // The type codes come from the consumableType known so far; when none has been
                    // read yet, the empty string falls to the default codes 1 and 9.
                    typeOfSupply = MappingForConsumableTypeEnum(consumableType);

                    for (int rowIndex = 0; rowIndex < rows; rowIndex++)
                    {
                        // The table is searched only when some row's type code belongs to this
                        // supply type; the work inside does not depend on rowIndex, so the loop
                        // only decides whether it happens, and an added MCO breaks out of it.
                        if (typeOfSupply.Contains(prtSuppliesArray[rowIndex, 0]))
                        {
                            if (childProperty.Name == "PrtMarkerSuppliesType")
                            {
                                int count = 0;
                                // Candidate rows are gathered in the order of the type codes, then
                                // in table order within each code, and count ends as the number of
                                // candidates.
                                foreach (var item in typeOfSupply)
                                {
                                    for (int index = 0; index < rows; index++)
                                    {
                                        if (prtSuppliesArray[index, 0] == item)
                                        {
                                            prtMarkerSuppliesArray[count, 0] = prtSuppliesArray[index, 0];
                                            prtMarkerSuppliesArray[count, 1] = prtSuppliesArray[index, 1];
                                            prtMarkerSuppliesArray[count, 2] = prtSuppliesArray[index, 2];
                                            prtMarkerSuppliesArray[count, 3] = prtSuppliesArray[index, 3];
                                            count++;
                                        }
                                    }
                                }

                                // Only row 0 of prtSupplyArray is used: every candidate that
                                // passes its test overwrites it, so the last passing candidate
                                // wins. With the toner codes 6, 5, 21, 3, a passing type-3 row is
                                // chosen over a passing type-6 row.
                                var prtSupplyArray = new string[count, columns];
                                for (int index = 0; index < count; index++)
                                {
                                    // With a colorant in column 3, a row passes when that colorant
                                    // contains the marker color, case-insensitively, and, if a
                                    // model number is known, column 2 contains it.
                                    if (prtMarkerSuppliesArray[index, 3] != null)
                                    {
                                        if (!string.IsNullOrEmpty(prtModelNumber))
                                        {
                                            if (prtMarkerSuppliesArray[index, 0] != null && prtMarkerSuppliesArray[index, 3].ToLowerInvariant().Contains(prtMarkerColor.ToLowerInvariant()) && prtMarkerSuppliesArray[index, 2].ToLowerInvariant().Contains(prtModelNumber.ToLowerInvariant()))
                                            {
                                                prtSupplyArray[0, 0] = prtMarkerSuppliesArray[index, 0];
                                                prtSupplyArray[0, 1] = prtMarkerSuppliesArray[index, 1];
                                                prtSupplyArray[0, 2] = prtMarkerSuppliesArray[index, 2];
                                                prtSupplyArray[0, 3] = prtMarkerSuppliesArray[index, 3];
                                            }
                                        }
                                        else
                                        {
                                            if (prtMarkerSuppliesArray[index, 0] != null && prtMarkerSuppliesArray[index, 3].ToLowerInvariant().Contains(prtMarkerColor.ToLowerInvariant()))
                                            {
                                                prtSupplyArray[0, 0] = prtMarkerSuppliesArray[index, 0];
                                                prtSupplyArray[0, 1] = prtMarkerSuppliesArray[index, 1];
                                                prtSupplyArray[0, 2] = prtMarkerSuppliesArray[index, 2];
                                                prtSupplyArray[0, 3] = prtMarkerSuppliesArray[index, 3];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a colorant, a row passes when column 1 contains
                                        // the marker color and column 2 contains the model number;
                                        // an empty model number matches every description, because
                                        // any string contains the empty string. The marker color
                                        // is then written as the colorant.
                                        if (prtMarkerSuppliesArray[index, 0] != null && prtMarkerSuppliesArray[index, 1].ToLowerInvariant().Contains(prtMarkerColor.ToLowerInvariant()) && prtMarkerSuppliesArray[index, 2].ToLowerInvariant().Contains(prtModelNumber.ToLowerInvariant()))
                                        {
                                            prtSupplyArray[0, 0] = prtMarkerSuppliesArray[index, 0];
                                            prtSupplyArray[0, 1] = prtMarkerSuppliesArray[index, 1];
                                            prtSupplyArray[0, 2] = prtMarkerSuppliesArray[index, 2];
                                            prtSupplyArray[0, 3] = prtMarkerColor;
                                        }
                                        else
                                        {
                                            // Otherwise a row whose description contains the model
                                            // number takes its color from the digit in column 1,
                                            // with 1 to 4 giving black, cyan, magenta or yellow;
                                            // prtMarkerColor is overwritten, so later candidates
                                            // and later children in this call test against the new
                                            // color, and any other digit leaves it unchanged.
                                            if (prtMarkerSuppliesArray[index, 3] == null && prtMarkerSuppliesArray[index, 0] != null && prtMarkerSuppliesArray[index, 2].ToLowerInvariant().Contains(prtModelNumber.ToLowerInvariant()))
                                            {
                                                switch (prtMarkerSuppliesArray[index, 1])
                                                {
                                                    case "1":
                                                        prtMarkerColor = "black";
                                                        break;
                                                    case "2":
                                                        prtMarkerColor = "cyan";
                                                        break;
                                                    case "3":
                                                        prtMarkerColor = "magenta";
                                                        break;
                                                    case "4":
                                                        prtMarkerColor = "yellow";
                                                        break;
                                                }

                                                prtSupplyArray[0, 0] = prtMarkerSuppliesArray[index, 0];
                                                prtSupplyArray[0, 1] = prtMarkerSuppliesArray[index, 1];
                                                prtSupplyArray[0, 2] = prtMarkerSuppliesArray[index, 2];
                                                prtSupplyArray[0, 3] = prtMarkerColor;
                                            }
                                        }
                                    }
                                }

                                // suppliesForRows keeps the chosen row for the description and
                                // colorant children later in the loop; when no candidate passed,
                                // all four slots are null.
                                for (int columnIndex = 0; columnIndex < columns; columnIndex++)
                                {
                                    suppliesForRows[columnIndex] = prtSupplyArray[0, columnIndex];
                                }

                                if (suppliesForRows[0] != null)
                                {
                                    // The type code is stored into the definition object being
                                    // iterated and converted to an integer with the invariant
                                    // culture, so a non-numeric code throws; the break leaves the
                                    // row loop once the type MCO is added.
                                    childProperty.Value = suppliesForRows[0];
                                    int conversion = Convert.ToInt32(childProperty.Value, CultureInfo.InvariantCulture);
                                    childProperty.Value = conversion;
                                    mcoResultModified = new Mco(childProperty.Name, childProperty.Value, childProperty.Type);
                                    if (mcoResultModified.Metadata == null)
                                    {
                                        mcoResultModified.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForInteger(mcoResultModified);
                                    }

                                    mcoCollection.Add(mcoResultModified);
                                    break;
                                }
                            }

                            // Description and colorant come from the row chosen by an earlier
                            // PrtMarkerSuppliesType child; if that child comes later or found
                            // nothing, these slots are null and nothing is added.
                            if (childProperty.Name == "PrtMarkerSuppliesDescription")
                            {
                                if (suppliesForRows[2] != null)
                                {
                                    childProperty.Value = suppliesForRows[2];
                                    // NUL characters are trimmed from both ends of the table text
                                    // before it becomes the description.
                                    childProperty.Value = childProperty.Value.ToString().Trim((char)0);
                                    childProperty.Value = childProperty.Value.ToString().Trim((char)0);
                                    mcoResultModified = new Mco(childProperty.Name, childProperty.Value, childProperty.Type);
                                    if (mcoResultModified.Metadata == null)
                                    {
                                        mcoResultModified.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForString(mcoResultModified);
                                    }

                                    mcoCollection.Add(mcoResultModified);
                                    break;
                                }
                            }

                            // The colorant is column 3 of the chosen row, either the table's own
                            // text or the color written there during matching.
                            if (childProperty.Name == "PrtMarkerColorantValue")
                            {
                                if (suppliesForRows[3] != null)
                                {
                                    childProperty.Value = suppliesForRows[3];
                                    childProperty.Value = childProperty.Value.ToString().Trim((char)0);
                                    childProperty.Value = childProperty.Value.ToString().Trim((char)0);
                                    mcoResultModified = new Mco(childProperty.Name, childProperty.Value, childProperty.Type);
                                    if (mcoResultModified.Metadata == null)
                                    {
                                        mcoResultModified.Metadata = ReturnValueForItemNotSupported.ReturnMetadata.GetMetaDataForString(mcoResultModified);
                                    }

                                    mcoCollection.Add(mcoResultModified);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A complex child reads its ValueType through the indexer, which throws if the
                    // capability is missing, and is parsed recursively against the same XML
                    // element.
                    var propertyMcoValueType = (Json.ValueType)childProperty.Metadata.Capabilities["ValueType"];
                    mcoResultModified.Value = this.ParseComplexMcoValues(mcoElement, childProperty, propertyMcoValueType, xPathMap, prtSuppliesArray, prtManufactuer);
                    // Collection and set results are added only when non-empty; a McoCollectionSet
                    // or null result from the recursion is not added.
                    if (propertyMcoValueType == Json.ValueType.McoCollection || propertyMcoValueType == Json.ValueType.McoSet)
                    {
                        if (((IEnumerable<Mco>)mcoResultModified.Value).Count() > 0)
                        {
                            mcoResultModified.Metadata = childProperty.Metadata;
                            mcoCollection.Add(mcoResultModified);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method for returning mapping for type of supplies
        /// </summary>
        /// <param name="consumableType">Consumable type</param>
        /// <returns> consumableTypeListReturn</returns>
        private static System.Collections.Generic.List<string> MappingForConsumableTypeEnum(string consumableType)
        {
            // Maps a consumable type name to the type codes compared with column 0 of the
            // description table; the order of the codes sets the order in which candidate rows are
            // gathered.
            System.Collections.Generic.List<string> consumableTypeListReturn = new System.Collections.Generic.List<string>();
            // A null type and any unlisted name, including the empty string used before a
            // ConsumableType child is read, both give codes 1 and 9.
            if (consumableType != null)
            {
                switch (consumableType)
                {
                    case "tonerCollectionUnit":
                        consumableTypeListReturn.Add("8");
                        consumableTypeListReturn.Add("18");
                        break;
                    case "MaintenanceComboKit":
                        consumableTypeListReturn.Add("15");
                        break;
                    case "inkCartridge":
                        consumableTypeListReturn.Add("5");
                        consumableTypeListReturn.Add("6");
                        break;
                    case "ink":
                        consumableTypeListReturn.Add("5");
                        consumableTypeListReturn.Add("6");
                        break;
                    case "adfMaintKit":
                        consumableTypeListReturn.Add("1");
                        break;
                    case "adfRollerMaintenance":
                        consumableTypeListReturn.Add("1");
                        consumableTypeListReturn.Add("20");
                        break;
                    // Toner lists four codes; because candidate rows are gathered in this order, a
                    // passing row of the last code that has one decides the choice.
                    case "toner":
                        consumableTypeListReturn.Add("6");
                        consumableTypeListReturn.Add("5");
                        consumableTypeListReturn.Add("21");
                        consumableTypeListReturn.Add("3");
                        break;
                    case "DocumentFeederKit":
                        consumableTypeListReturn.Add("23");
                        break;
                    case "imageDrum":
                        consumableTypeListReturn.Add("9");
                        break;
                    case "imageRollerKit":
                        consumableTypeListReturn.Add("20");
                        break;
                    case "imageTransferKit":
                        consumableTypeListReturn.Add("20");
                        break;
                    case "fuser":
                        consumableTypeListReturn.Add("15");
                        break;
                    case "imageFuserKit":
                        consumableTypeListReturn.Add("15");
                        break;
                    case "unknown":
                        consumableTypeListReturn.Add("2");
                        break;
                    case "maintenanceKit":
                        consumableTypeListReturn.Add("1");
                        consumableTypeListReturn.Add("15");
                        break;
                    case "wasteToner":
                        consumableTypeListReturn.Add("4");
                        break;
                    case "inkRibbon":
                        consumableTypeListReturn.Add("7");
                        break;
                    case "wasteInk":
                        consumableTypeListReturn.Add("8");
                        break;
                    case "developer":
                        consumableTypeListReturn.Add("10");
                        break;
                    case "ribbonWax":
                        consumableTypeListReturn.Add("13");
                        break;
                    case "preventativeMaintenanceKit":
                        consumableTypeListReturn.Add("1");
                        break;
                    default:
                        consumableTypeListReturn.Add("1");
                        consumableTypeListReturn.Add("9");
                        break;
                }
            }
            else
            {
                consumableTypeListReturn.Add("1");
                consumableTypeListReturn.Add("9");
            }

            return consumableTypeListReturn;
        }
    }
}
