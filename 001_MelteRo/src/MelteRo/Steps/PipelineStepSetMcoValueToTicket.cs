/*
 * Writes config item values into an XML ticket that the previous step passes as text, and returns
 * the edited ticket as text. Execute picks the McoItems of the current ticket;
 * SetMcoItemValueToTicket finds each item's element by its metadata XPath and either sets a simple
 * value or hands a complex value to AddComplexMcoTicketContent. That method recurses through sets,
 * collections and collection sets, building missing elements with
 * ConstructXmlElementHierarchyFromXpath. The ticket, the current item's attribute list and its
 * replacement behavior are held in fields, so they must be set for an item before its complex
 * content is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo;
using EapXmlRepository;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace MelteRo.Steps
{
    /// <summary>
    /// delete mco item from original ticket and replace it with PI DataLink ticket content 
    /// </summary>
    internal class PipelineStepSetMcoValueToTicket : PipelineStep
    {
        private EapXDocument ticket;
        /// <summary>
        /// Set per item in SetMcoItemValueToTicket and read by the recursive helpers; complex items
        /// need a non-null McoAttributes list, since Contains is called on it.
        /// </summary>
        private List<McoAttribute> mcoAttributeList;
        /// <summary>
        /// Compared by its ToString text: ReplaceAll clears the target element first, and
        /// AppendNewIgnoreExisting adds only collection-set entries whose first selector value is
        /// new.
        /// </summary>
        private object replacementBehavior;
        /// <summary>
        /// Set true at the start of each collection set and cleared on first use, so the
        /// ReplacePayloadAtExactOrder clear of a parent runs once per collection set, not once per item.
        /// </summary>
        private bool reset = true;

        protected override bool Execute(out object stepResult)
        {
            string errorMessage;
            // The ticket arrives as XML text, so a LastResult that is not a string fails
            // validation.
            if (!ValidateInput(typeof(string), out errorMessage))
            {
                stepResult = errorMessage;
                return false;
            }

            object configItemRequestsObject;
            Pipeline.Parameters.TryGetValue("McoItems", out configItemRequestsObject);

            object ticketNameKeyObject;
            Pipeline.Parameters.TryGetValue("listForEachItemValue", out ticketNameKeyObject);
            object ticketNameObject;
            // listForEachItemValue names the parameter that holds the ticket name.
            Pipeline.Parameters.TryGetValue((string)ticketNameKeyObject, out ticketNameObject);

            var configItemRequests = (List<ConfigItemRequest>)configItemRequestsObject;
            var ticketName = (string)ticketNameObject;
            ticket = EapXDocument.Load((string)Pipeline.LastResult);
            // Only requests whose metadata identifier names this ticket are applied; the query
            // runs lazily inside SetMcoItemValueToTicket.
            var mcoItems = configItemRequests.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == ticketName);

            SetMcoItemValueToTicket(mcoItems);
            stepResult = ticket.ToString();
            return true;
        }

        private void SetMcoItemValueToTicket(IEnumerable<ConfigItemRequest> mcoItems)
        {
            foreach (var configItemResponse in mcoItems)
            {
                object metadataObject;
                configItemResponse.ConfigItem.Parameters.TryGetValue("McoMetadata", out metadataObject);

                object isComplexInObject;
                configItemResponse.ConfigItem.Parameters.TryGetValue("IsComplex", out isComplexInObject);

                object mcoAttributeObject;
                configItemResponse.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributeObject);
                mcoAttributeList = mcoAttributeObject as List<McoAttribute>;

                configItemResponse.ConfigItem.Parameters.TryGetValue("ReplacementBehavior", out replacementBehavior);
                var metadata = (McoMetadata)metadataObject;

                if (metadata != null)
                {
                    // A missing IsComplex counts as false; otherwise any value Convert.ToBoolean
                    // accepts, such as the string "true", is allowed.
                    var isComplex = isComplexInObject != null && Convert.ToBoolean(isComplexInObject);
                    var mcoValueType = (ValueType)metadata.Capabilities["ValueType"];
                    var isMcoCollectionSet = isComplex && mcoValueType == ValueType.McoCollectionSet;
                    // McoCollectionSet's root node should be 1 layer lower than where its data are stored
                    AddMissingNamespaces(metadata);

                    string mcoXpath = metadata.Identifier.Id;
                    // A collection set is anchored one level up: for an Id of
                    // a:Root/a:List/a:Entry the element selected is a:Root/a:List, and each entry
                    // is later built from a:Entry. If nothing matches, the item is dropped without
                    // error.
                    XElement element = !isMcoCollectionSet
                        ? ticket.XPathSelectElement(mcoXpath, ticket.NsMgr)
                        : ticket.XPathSelectElement(mcoXpath.Substring(0, mcoXpath.LastIndexOf('/')), ticket.NsMgr);
                    if (element != null)
                    {
                        if (!isComplex) // For the simple values
                        {
                            // A simple value replaces the element's whole content with its text.
                            element.Value = configItemResponse.Value.ToString();
                        }
                        else
                        {
                            // Remove all tagged elements from PI Datalink ticket for MCO attribute OverwriteDeviceTicket or replacement behavior ReplaceALl
                            // The AddComplexMcoTicketContent method will add new child nodes afterwards
                            if (mcoAttributeList.Contains(McoAttribute.OverwriteDeviceTicket) || (replacementBehavior != null && replacementBehavior.ToString().Equals("ReplaceAll")))
                            {
                                // RemoveNodes clears child nodes and text but keeps the element's
                                // attributes.
                                element.RemoveNodes();
                            }

                            // The request value is wrapped in a complex Mco carrying this
                            // metadata, so the recursion can read its Id and capabilities.
                            AddComplexMcoTicketContent(new Mco(configItemResponse.ConfigItem.ConfigItemId, configItemResponse.ConfigItem.Value, McoType.Complex) { Metadata = metadata }, (ValueType)metadata.Capabilities["ValueType"], element);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds mco's child items under parentElement according to mcoValueType;
        /// selectorDictionary, when given, maps selector names to the XPaths of their values and is
        /// filled in while the children are built.
        /// </summary>
        private void AddComplexMcoTicketContent(Mco mco, ValueType mcoValueType, XElement parentElement, IDictionary<string, string> selectorDictionary = null)
        {
            switch (mcoValueType)
            {
                case ValueType.McoSet:
                case ValueType.McoCollection:
                    // For Mco content value of object list
                    var mcoObjectList = mco.Value as IEnumerable<object>;
                    if (mcoObjectList == null)
                    {
                        return;
                    }
                    // Each entry must be an Mco, or the foreach cast throws InvalidCastException.
                    foreach (Mco childMcoItem in mcoObjectList)
                    {
                        // For a collection the child's XPath is built as a detached chain whose
                        // root is returned; for a set the chain is merged into parentElement and
                        // the leaf is then selected from it.
                        string childMcoXpath = childMcoItem.Metadata.Identifier.Id;

                        // Namespaces are added before building, since a segment whose prefix the
                        // namespace manager cannot resolve is not created.
                        AddMissingNamespaces(childMcoItem.Metadata);

                        // For hierarchy items, need to create its XML structure with namespace before adding values
                        XElement ipv6ScopesMasterChildElement = mcoValueType == ValueType.McoCollection
                            ? ConstructXmlElementHierarchyFromXpath(childMcoXpath)
                            : ConstructXmlElementHierarchyFromXpath(childMcoXpath, parentElement).XPathSelectElement(childMcoXpath, ticket.NsMgr);
                        if (selectorDictionary != null && selectorDictionary.ContainsKey(childMcoItem.Name))
                        {
                            // Records where this selector's value sits, for the duplicate checks
                            // of the enclosing collection set; the same dictionary is shared by
                            // all entries.
                            selectorDictionary[childMcoItem.Name] = childMcoItem.Metadata.Identifier.Id;
                        }

                        // The element is null when, for example, a prefix is unknown or
                        // CdmNamespaceCheckSkip is set, and then the child is skipped.
                        if (ipv6ScopesMasterChildElement != null)
                        {
                            if (childMcoItem.Type == McoType.Simple)
                            {
                                // Set value for simple items like IpStackEnable
                                ipv6ScopesMasterChildElement.Value = (string)childMcoItem.Value;
                            }
                            else
                            {
                                AddComplexMcoTicketContent(childMcoItem, (ValueType)childMcoItem.Metadata.Capabilities["ValueType"], ipv6ScopesMasterChildElement);
                            }

                            // For known collection values to create its own XML structure with namespace, sets are built under existing collection element
                            if ((ipv6ScopesMasterChildElement.HasElements || childMcoItem.Type == McoType.Simple) && mcoValueType == ValueType.McoCollection)
                            {
                                // Only collections attach their detached chain here, and only once
                                // it has content; set children are already in the tree.
                                parentElement.Add(ipv6ScopesMasterChildElement);
                            }
                        }
                    }
                    break;
                // Each raw item becomes a new element named by the last Id segment, is filled as a
                // set, and is then merged into parentElement by the replacement rules below.
                case ValueType.McoCollectionSet:
                    // This collection mco type like InterfacesGrpTyp has same repeated elements no selectors and no name property
                    var helelper = mco.Metadata.Identifier.Id.Split('/').Last();
                    // For Mco content value of object list
                    var mcoCollectionSetObjectList = mco.Value as IEnumerable<object>;
                    if (mcoCollectionSetObjectList == null)
                    {
                        return;
                    }
                    
                    // All the McoCollectionSets in an enclosing McoSet or McoCollection are assumed to have the same selectors, so we only need to
                    // create the dictionary one time, on the first constructed McoSet, outside the outer foreach loop
                    var selectorMcosCollection = mco.Metadata.Capabilities["SelectorMcos"];
                    // Selector names become keys with empty XPaths that the set pass fills in;
                    // repeated names throw ArgumentException in ToDictionary, and without
                    // SelectorMcos the dictionary is null.
                    selectorDictionary = selectorMcosCollection == null
                        ? null
                        : ((IList)selectorMcosCollection).Cast<string>().ToList().ToDictionary(key => key, key => string.Empty);

                    AddMissingNamespaces(mco.Metadata);

                    reset = true;
                    foreach (var childMcoItem in mcoCollectionSetObjectList)
                    {
                        XElement khelper = ConstructXmlElementHierarchyFromXpath(helelper);
                        AddComplexMcoTicketContent(new Mco(mco.Name, childMcoItem, mco.Type) { Metadata = mco.Metadata }, ValueType.McoSet, khelper, selectorDictionary);
                        if (khelper != null && khelper.HasElements)
                        {
                            if (replacementBehavior != null && replacementBehavior.ToString().Equals("AppendNewIgnoreExisting"))
                            {
                                // A true result means the first selector value is not present yet,
                                // so only new entries are appended and existing ones are left as
                                // they are.
                                if (CheckWhetherElementIsExist(parentElement, khelper, mco.Metadata.Identifier.Id, selectorDictionary))
                                {
                                    parentElement.Add(khelper);                          
                                }
                            }
                            else if (mcoAttributeList.Contains(McoAttribute.ReplacePayloadAtExactOrder))
                            {
                                if (reset)
                                {
                                    reset = false;
                                    // RemoveAll also strips the parent's attributes, not only its
                                    // children, before the entries are appended in input order.
                                    parentElement.RemoveAll();
                                }

                                parentElement.Add(khelper);                            
                            }
                            else
                            {
                                // An existing entry whose selector values all match is removed and
                                // the new one appended at the end; with selector Name, existing
                                // eth0 and eth1, a new eth0 leaves the order eth1, eth0.
                                FindDuplicateElementInTicketAndRemove(parentElement, khelper, mco.Metadata.Identifier.Id, selectorDictionary);
                                parentElement.Add(khelper);
                            }                          
                        }
                    }
                    break;
            }
        }

        private void AddMissingNamespaces(McoMetadata metadata)
        {
            // Prefixes already known keep their first URI.
            if (metadata.Namespaces == null)
                return;

            foreach (var @namespace in metadata.Namespaces)
            {
                if (!ticket.NsMgr.HasNamespace(@namespace.Key))
                    ticket.NsMgr.AddNamespace(@namespace.Key, @namespace.Value);
            }
        }

        private void FindDuplicateElementInTicketAndRemove(XElement parentElement, XElement currentElement, string mcoXpath, IDictionary<string, string> selectorDictionary)
        {
            // A missing argument, including a null selector dictionary, removes nothing, and the
            // caller then appends the new element anyway.
            if (parentElement == null || currentElement == null || mcoXpath == null || selectorDictionary == null)
                return;

            parentElement
                .XPathSelectElements(mcoXpath, ticket.NsMgr)
                .Where(element => selectorDictionary.Values.All((xpath) => {
                    // A candidate is a duplicate only when every selector resolves in both
                    // elements to the same text; an empty dictionary makes All true, so every
                    // element matching mcoXpath is removed.
                    var currentElementSelectorValue = element.XPathSelectElement(xpath, ticket.NsMgr);
                    var newElementSelectorValue = currentElement.XPathSelectElement(xpath, ticket.NsMgr);

                    return currentElementSelectorValue != null && newElementSelectorValue != null && currentElementSelectorValue.Value == newElementSelectorValue.Value;
                }))
                .Remove();
        }

        private bool CheckWhetherElementIsExist(XElement parentElement, XElement currentElement, string mcoXpath, IDictionary<string, string> selectorDictionary)
        {
            var existingValueList = new List<string>();
            // Only the first selector is compared; with no selectors the new element is always
            // added, and the dictionary must otherwise hold at least one entry or First throws.
            if (selectorDictionary == null)
            {
                return true;
            }
            var selectorXpath = selectorDictionary.First().Value;

            foreach (var element in parentElement.XPathSelectElements(mcoXpath, ticket.NsMgr))
            {
                // Every existing entry and the new element must contain the selector node, since
                // its Value is read without a null check.
                XElement selector = element.XPathSelectElement(selectorXpath, ticket.NsMgr);
                existingValueList.Add(selector.Value);
            }
            XElement currentSelector = currentElement.XPathSelectElement(selectorXpath, ticket.NsMgr);
            if (!existingValueList.Contains(currentSelector.Value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks a prefix:local XPath one segment at a time and returns parentElement with the
        /// missing chain added beneath it, or the new root when no parent is given. Example:
        /// a:X/a:Y under P with no a:X adds a:X holding a:Y; if P already has a:X, a:Y is built
        /// inside it and its other children stay.
        /// </summary>
        private XElement ConstructXmlElementHierarchyFromXpath(string xpath, XElement parentElement = null)
        {
            if (string.IsNullOrEmpty(xpath))
                return parentElement;

            // With CdmNamespaceCheckSkip nothing is built and the parent, possibly null, is
            // returned.
            if (mcoAttributeList.Contains(McoAttribute.CdmNamespaceCheckSkip))
                return parentElement;

            var currentElementName = xpath.Contains('/') ? xpath.Substring(0, xpath.IndexOf('/')) : xpath;
            xpath = xpath.Contains('/') ? xpath.Substring(xpath.IndexOf('/') + 1) : string.Empty;

            var elementIdentity = currentElementName.Split(':');
            var currentElementPrefix = elementIdentity[0];
            // Each segment must have the prefix:local form; a segment without a colon throws
            // IndexOutOfRangeException.
            var currentElementLocalName = elementIdentity[1];
            XNamespace currentElementNamespaceUri = ticket.NsMgr.LookupNamespace(currentElementPrefix);

            if (currentElementNamespaceUri == null)
            {
                // An unknown prefix stops building at this level and leaves the rest of the path
                // unbuilt.
                return parentElement;
            }

            var newChildElement = new XElement(currentElementNamespaceUri + currentElementLocalName,
                new XAttribute(XNamespace.Xmlns + currentElementPrefix, currentElementNamespaceUri),
                "");

            if (parentElement == null)
            {
                parentElement = ConstructXmlElementHierarchyFromXpath(xpath, newChildElement);
            }
            else
            {
                XElement existingElement = parentElement.XPathSelectElement(currentElementName, ticket.NsMgr);
                if (existingElement == null)
                {
                    parentElement.Add(ConstructXmlElementHierarchyFromXpath(xpath, newChildElement));
                }
                else
                {
                    // Only the first element with that name is reused; the rest of the path is
                    // merged into it and it is put back in place.
                    parentElement.XPathSelectElement(currentElementName, ticket.NsMgr).ReplaceWith(ConstructXmlElementHierarchyFromXpath(xpath, existingElement));
                }
            }

            return parentElement;
        }
    }
}
