/*
 * Writes the values of configuration item requests into an XML ticket taken from the previous
 * pipeline step, and returns the rebuilt ticket as the step result. Execute loads the ticket,
 * picks the items for the named ticket and passes them to SetMcoItemValueToLedmTicket. That method
 * starts from a copy of the root with no children and fills it. Simple items get their XPath
 * created by AddXPathElements and their text set, while complex items are built as element trees
 * by AddComplexMcoTicketContent and ConstructXmlElementHierarchyFromXpath. The loaded ticket stays
 * in the ticket field during that loop, supplying the namespace manager and the existing entries
 * that SetPipelineParameters matches against, and is replaced by the rebuilt ticket at the end.
 */
namespace MelteRo.Steps
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.XPath;

	using EapXmlRepository;

	using McoCommonLib.MCObjectModel;

	using McoTranslation.Message;

	using ValueType = McoCommonLib.MCObjectModel.ValueType;

	internal class PipelineStepSetMcoValueToLedmTicket : PipelineStep
	{
		/// <summary>
		/// Holds the loaded ticket while items are written and then the rebuilt one; its NsMgr
		/// resolves every prefix used by the XPath lookups in this class.
		/// </summary>
		private EapXmlRepository.EapXDocument ticket;

		/// <summary>
		/// Seeded from the url parameter and overwritten with the ResourceURI of an existing entry
		/// that SetPipelineParameters matches by selector values.
		/// </summary>
		private object url;

		/// <summary>
		/// HTTP method chosen for the request; every change is mirrored into the setOperation
		/// pipeline parameter.
		/// </summary>
		private object methodType;

		/// <summary>
		/// Attributes of the item most recently handled in SetMcoItemValueToLedmTicket, so Execute
		/// and ConstructXmlElementHierarchyFromXpath see whatever the last assignment left.
		/// </summary>
		private List<McoAttribute> McoAttributeList;

		protected override bool Execute(out object stepResult)
		{
			string errormsg;
			bool ignoreRootElement = false;

			if (!this.ValidateInput(typeof(string), out errormsg))
			{
				stepResult = errormsg;
				return false;
			}

			object mcoItemsObj, listForEachItemValueObj, ticketXmlObj, mcoTicketInfoXPathObj;

			this.Pipeline.Parameters.TryGetValue("mcoTicketInfoXPath", out mcoTicketInfoXPathObj);
			this.Pipeline.Parameters.TryGetValue("McoItems", out mcoItemsObj);
			this.Pipeline.Parameters.TryGetValue("listForEachItemValue", out listForEachItemValueObj);
			// The lookup is indirect: if listForEachItemValue holds "X", the ticket name is the
			// value stored under key "X".
			this.Pipeline.Parameters.TryGetValue((string)listForEachItemValueObj, out ticketXmlObj);
			this.Pipeline.Parameters.TryGetValue("url", out this.url);
			this.Pipeline.Parameters.TryGetValue("setOperation", out this.methodType);

			object ignoreRootElementOutput;
			this.Pipeline.Parameters.TryGetValue("ignoreRootElement", out ignoreRootElementOutput);

			object getMcoValueForEmptyTicketObj;
			this.Pipeline.Parameters.TryGetValue("emptyTicket", out getMcoValueForEmptyTicketObj);

			var mcoTicketList = (List<ConfigItemRequest>)mcoItemsObj;

			var ticketName = (string)ticketXmlObj;

			// ignoreRootElement stays false when the parameter is absent.
			if (ignoreRootElementOutput != null)
			{
				ignoreRootElement = Convert.ToBoolean(ignoreRootElementOutput);
			}

			// The previous step's result is the ticket XML; when it is empty, the emptyTicket
			// parameter supplies the XML instead, and without that parameter the step fails.
			if (string.IsNullOrEmpty(this.Pipeline.LastResult.ToString()))
			{
				var emptyTicket = (string)getMcoValueForEmptyTicketObj;
				if (!string.IsNullOrEmpty(emptyTicket))
				{
					this.ticket = EapXDocument.Load(emptyTicket);
					stepResult = emptyTicket;
				}
				else
				{
					var result = string.Format(
						"src=RetrieveMcoValueFromTicket, method=Execute, message=No xml input provided for ticket:" + ticketName);
					Log.Error(result);
					this.AddResultDetails(result);
					stepResult = this.Pipeline.LastResult.ToString();
					return false;
				}
			}
			else
			{
				this.ticket = EapXDocument.Load(this.Pipeline.LastResult.ToString());
			}

			// Only items whose metadata names this ticket are written.
			var mcoItems = mcoTicketList.Where(cir => ((McoMetadata)cir.ConfigItem.Parameters["McoMetadata"]).Identifier.Ticket == ticketName);

			// The value type of the first matching item decides, for every complex item, whether
			// content hangs directly on the root (McoCollectionSet) or under elements built from
			// the item's XPath.
			var valueType = (ValueType)((McoMetadata)mcoItems.FirstOrDefault().ConfigItem.Parameters["McoMetadata"]).Capabilities["ValueType"];

			this.SetMcoItemValueToLedmTicket(mcoItems, valueType);

			// Output forms are checked in priority order and only the first that applies is used;
			// RemoveEmptyNode drops every element whose text, including its descendants' text, is
			// empty.
			if (ignoreRootElement)
			{
				stepResult = this.ticket.ToXmlDocument.DocumentElement.InnerXml;
			}
			else if (this.McoAttributeList.Contains(McoAttribute.RemoveNameSpace))
			{
				stepResult = this.ticket.ToString(SaveOptions.OmitDuplicateNamespaces);
			}
			else if (this.McoAttributeList.Contains(McoAttribute.RemoveEmptyNode))
			{
				this.ticket.Descendants().Where(e => string.IsNullOrEmpty(e.Value)).Remove();
				stepResult = this.ticket.ToString();
			}
			else
			{
				stepResult = this.ticket.ToString();
			}

			return true;
		}

		private void SetMcoItemValueToLedmTicket(IEnumerable<ConfigItemRequest> mcoItems, ValueType valueType)
		{
			EapXDocument tempTicket = null;
			// Copying the root and stripping its descendants keeps the root name and attributes,
			// including namespace declarations, so the result holds only what the items write.
			var emptyTicket = new XElement(this.ticket.Root);
			emptyTicket.Descendants().Remove();
			tempTicket = EapXDocument.Load(emptyTicket.ToString());
			foreach (var mcoItem in mcoItems)
			{
				object mcoMetaObj;
				mcoItem.ConfigItem.Parameters.TryGetValue("McoMetadata", out mcoMetaObj);
				object isComplexObj;
				mcoItem.ConfigItem.Parameters.TryGetValue("IsComplex", out isComplexObj);
				object mcoAttributesObj;
				mcoItem.ConfigItem.Parameters.TryGetValue("McoAttributes", out mcoAttributesObj);

				var mcoMeta = (McoMetadata)mcoMetaObj;

				// The access mode is the value of the first capabilities entry, whatever its key;
				// only "WriteOnly" changes the behaviour below.
				var mcoAccess =
					((IEnumerable<KeyValuePair<string, object>>)mcoMeta.Capabilities).ElementAt(0)
					.Value.ToString();

				this.McoAttributeList = mcoAttributesObj as List<McoAttribute>;

				// A missing IsComplex parameter counts as false.
				var setCopyQualityTicket = isComplexObj != null && Convert.ToBoolean(isComplexObj);
				var mcoXpath = mcoMeta.Identifier.Id;

				if (setCopyQualityTicket)
				{
					var mcoSetTicket = new Mco(mcoItem.ConfigItem.ConfigItemId, mcoItem.ConfigItem.Value, McoType.Complex) { Metadata = mcoMeta };

					var rootElement =
						mcoSetTicket.Metadata.Identifier.Id.Split('/').Last();

					XElement parentElement = valueType == ValueType.McoCollectionSet
												 ? tempTicket.Root
												 : this.ConstructXmlElementHierarchyFromXpath(rootElement, tempTicket.Root)
													.XPathSelectElement(mcoXpath, this.ticket.NsMgr);

					// Runs against the loaded ticket rather than the rebuilt one, because existing
					// entries are matched there to choose PUT or POST and to find the resource
					// URI.
					this.SetPipelineParameters(mcoSetTicket, this.ticket);

					this.AddComplexMcoTicketContent(mcoSetTicket, (ValueType)mcoMeta.Capabilities["ValueType"], parentElement);
				}
				else
				{
					// UseHttpPut sets the method for simple items; a later complex item in the
					// loop can set it again.
					if (this.McoAttributeList.Contains(McoAttribute.UseHttpPut))
					{
						this.methodType = "HttpPut";

						this.Pipeline.Parameters.Remove("setOperation");
						this.Pipeline.Parameters.Add("setOperation", this.methodType);
					}

					// An item whose XPath is absent from the loaded ticket is reported as not
					// supported, unless it is write-only, in which case it is still created.
					if (this.ticket.XPathSelectElement(mcoXpath, this.ticket.NsMgr) == null && mcoAccess != "WriteOnly")
					{
						Log.DebugFormat(
							"  PipelineStepRetrieveMcoValueFromTicket - Mco item {0} not found in {1} ticket, xPath={2}.",
							mcoItem.ConfigItem.ConfigItemId,
							tempTicket,
							mcoXpath);

						mcoItem.Response.Result = McoResultCode.McoNotSupported;
						mcoItem.Response.ResultReason = McoResultReason.NotSupportedByFirmware;
					}
					else
					{
						// Trimming makes the path relative to the document node, so the walk
						// starts at the root element; for example "/dd:A/dd:B/" becomes
						// "dd:A/dd:B".
						mcoXpath = mcoXpath.Trim(new[] { '/' });

						// Simple values are written through the XmlDocument form and converted
						// back, so tempTicket becomes a new object after each such item.
						var updatedTestedTicket = tempTicket.ToXmlDocument;

						// Add any elements to the ticket that aren't already present
						this.AddXPathElements(updatedTestedTicket, mcoXpath);

						// Set the newly added element to the correct value, we are just doing a find/replace...
						updatedTestedTicket.SelectSingleNode(mcoXpath, tempTicket.NsMgr).InnerText = mcoItem.Value.ToString();

						// Set the test ticket variable to the new ticket
						tempTicket = updatedTestedTicket.ToXDocument;
					}
				}
			}

			this.ticket = tempTicket;
		}

		/// <summary>
		/// Builds the content of a complex Mco under parentElement. A McoCollectionSet becomes one
		/// element per list entry, each filled as a McoSet. A McoSet or McoCollection walks its
		/// child Mcos, writing simple values as text, InsertingXml values as parsed XML, and
		/// recursing for nested complex values. selectorDictionary maps selector names to the
		/// XPaths met while filling, for duplicate removal.
		/// </summary>
		private void AddComplexMcoTicketContent(Mco mco, ValueType mcoValueType, XElement parentElement, IDictionary<string, string> selectorDictionary = null)
		{
			switch (mcoValueType)
			{
				case ValueType.McoCollectionSet:
					var rootElement = mco.Metadata.Identifier.Id.Split('/').Last();

					var mcoList = mco.Value as IEnumerable<object>;
					if (mcoList == null) return;

					var selectorMcos = mco.Metadata.Capabilities["SelectorMcos"];

					// Keys are selector Mco names with empty values; the McoSet recursion fills in
					// each selector's XPath when it meets that Mco, and the dictionary is shared
					// by all entries of the list.
					selectorDictionary =
						selectorMcos == null
							? null
							: ((IList)selectorMcos).Cast<string>().ToList().ToDictionary(key => key, key => string.Empty);

					foreach (var mcoCollection in mcoList)
					{
						// Each entry gets its own detached element; for example, an Id ending in
						// "dd:Item" yields a new empty dd:Item, which is attached only once
						// filled.
						var childElement = this.ConstructXmlElementHierarchyFromXpath(rootElement);
						this.AddComplexMcoTicketContent(
							new Mco(mco.Name, mcoCollection, mco.Type) { Metadata = mco.Metadata},
							ValueType.McoSet,
							childElement,
							selectorDictionary);

						// Empty entries are skipped; otherwise existing entries with the same
						// selector values are removed first, so the new entry replaces them
						// instead of adding a copy.
						if (childElement == null || !childElement.HasElements) continue;
						this.FindDuplicateElementInTicketAndRemove(parentElement, childElement, mco.Metadata.Identifier.Id, selectorDictionary);
						parentElement.Add(childElement);
					}

					break;
				case ValueType.McoSet:
				case ValueType.McoCollection:
					var mcoCollectionList = mco.Value as IEnumerable<object>;
					if (mcoCollectionList == null) return;

					foreach (var mcoCollection in mcoCollectionList)
					{
						var xPath = ((Mco)mcoCollection).Metadata.Identifier.Id;
						mcoValueType = (ValueType)((Mco)mcoCollection).Metadata.Capabilities["ValueType"];
						if (((Mco)mcoCollection).McoAttributes != null
							&& ((Mco)mcoCollection).McoAttributes.Contains(McoAttribute.InsertingXml))
						{
							var elem = XElement.Parse(((Mco)mcoCollection).Value.ToString());
							parentElement.Add(elem);
						}
						else
						{
							// Nested collections are built detached and attached later; other
							// children are built inside parentElement and the last match is taken,
							// so a newly appended copy is filled when SkipReplaceValueOnSet keeps
							// older ones.
							var childElement = mcoValueType == ValueType.McoCollection
											   || mcoValueType == ValueType.McoCollectionSet
												   ? this.ConstructXmlElementHierarchyFromXpath(xPath)
												   : this.ConstructXmlElementHierarchyFromXpath(xPath, parentElement)
													.XPathSelectElements(xPath, this.ticket.NsMgr)
													.Last();

							if (selectorDictionary != null && selectorDictionary.ContainsKey(((Mco)mcoCollection).Name))
							{
								selectorDictionary[((Mco)mcoCollection).Name] = ((Mco)mcoCollection).Metadata.Identifier.Id;
							}

							// If element is "."
							if (childElement == null && xPath == ".")
							{
								// A "." XPath built without a parent yields no element of its own,
								// so the child's content is written straight into parentElement.
								AddComplexMcoTicketContent(
									(Mco)mcoCollection,
									(ValueType)((Mco)mcoCollection).Metadata.Capabilities["ValueType"],
									parentElement);
							}

							if (childElement != null)
							{
								if (((Mco)mcoCollection).Type == McoType.Simple)
								{
									childElement.Value = (string)((Mco)mcoCollection).Value;
								}
								else if (mcoValueType == ValueType.McoCollectionSet)
								{
									AddComplexMcoTicketContent(
									(Mco)mcoCollection,
									(ValueType)((Mco)mcoCollection).Metadata.Capabilities["ValueType"],
									parentElement);
								}
								else
								{
									this.AddComplexMcoTicketContent(
									(Mco)mcoCollection,
									(ValueType)((Mco)mcoCollection).Metadata.Capabilities["ValueType"],
									childElement);
								}

								// Only McoCollection children were built detached, so only they
								// need attaching, and only once they hold content.
								if (childElement.HasElements && mcoValueType == ValueType.McoCollection)
								{
									parentElement.Add(childElement);
								}
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Creates the elements of a prefixed XPath one segment per call. Without a parent it
		/// returns the new top element; for example "dd:A/dd:B" gives a detached A containing an
		/// empty B. With a parent it adds the tree under it, or merges it into a same-named child,
		/// and returns the parent.
		/// </summary>
		private XElement ConstructXmlElementHierarchyFromXpath(string xpath, XElement parentElement = null)
		{
			if (xpath.Equals(".")) return parentElement;
			if (string.IsNullOrEmpty(xpath)) return parentElement;

			var element = xpath.Contains('/') ? xpath.Substring(0, xpath.IndexOf('/')) : xpath;

			xpath = xpath.Contains('/') ? xpath.Substring(xpath.IndexOf('/') + 1) : string.Empty;

			// Each segment must be prefix:tag, and the prefix is resolved through the loaded
			// ticket's namespace manager; an unknown prefix stops the build and returns the parent
			// unchanged.
			var elementParts = element.Split(':');
			var prefix = elementParts[0];
			var tag = elementParts[1];

			var ns = (XNamespace)this.ticket.NsMgr.LookupNamespace(prefix);
			if (ns == null) return parentElement;

			// Each element carries an xmlns declaration for its own prefix, so a detached tree
			// serialises with its namespace.
			var childElement = new XElement(ns + tag, new XAttribute(XNamespace.Xmlns + prefix, ns), string.Empty);

			if (parentElement == null)
			{
				return ConstructXmlElementHierarchyFromXpath(xpath, childElement);
			}
			else
			{
				var existingElement = parentElement.XPathSelectElement(element, this.ticket.NsMgr);

				// SkipReplaceValueOnSet forces a new sibling even when one exists; otherwise the
				// rest of the path is built inside the existing element, keeping its other
				// children.
				if (existingElement == null || this.McoAttributeList.Contains(McoAttribute.SkipReplaceValueOnSet))
				{
					parentElement.Add(ConstructXmlElementHierarchyFromXpath(xpath, childElement));
				}
				else
				{
					parentElement.XPathSelectElement(element, this.ticket.NsMgr).ReplaceWith(ConstructXmlElementHierarchyFromXpath(xpath, existingElement));
				}
			}

			return parentElement;
		}

		/// <summary>
		/// Removes from parentElement every element at mcoXpath whose values at all selector XPaths
		/// equal those in currentElement; a selector missing on either side means no match. With an
		/// empty dictionary All is true, so every element at mcoXpath is removed.
		/// </summary>
		private void FindDuplicateElementInTicketAndRemove(XElement parentElement, XElement currentElement, string mcoXpath, IDictionary<string, string> selectorDictionary)
		{
			if (parentElement == null || currentElement == null || mcoXpath == null || selectorDictionary == null) return;

			parentElement.XPathSelectElements(mcoXpath, this.ticket.NsMgr)
				.Where(element => selectorDictionary.Values.All(xpath =>
				{
					var xElement = element.XPathSelectElement(xpath, this.ticket.NsMgr);
					var xElement1 = currentElement.XPathSelectElement(xpath, this.ticket.NsMgr);
					return xElement != null && xElement1 != null && xElement.Value == xElement1.Value;
				})).Remove();
		}

		/// <summary>
		/// Chooses the HTTP method for a complex item and, when the item matches an existing ticket
		/// entry by selector values, records that entry's resource URI. UseHttpPostAlways returns
		/// before any matching. Otherwise PUT is the default, changed to POST only when no entry
		/// matched and UseHttpPostOnCreate is set.
		/// </summary>
		private void SetPipelineParameters(Mco mco, EapXDocument ticket1)
		{
			var selectorParameterExist = false;

			// Overwrite the setOperation here.
			if (this.McoAttributeList.Contains(McoAttribute.UseHttpPostAlways))
			{
				this.methodType = "HttpPost";

				this.Pipeline.Parameters.Remove("setOperation");
				this.Pipeline.Parameters.Add("setOperation", this.methodType);

				return;
			}

			this.methodType = "HttpPut";

			this.Pipeline.Parameters.Remove("setOperation");
			this.Pipeline.Parameters.Add("setOperation", this.methodType);

			if (mco.Metadata.Capabilities.Keys.Contains("SelectorMcos"))
			{
				var selectorMcos = mco.Metadata.Capabilities["SelectorMcos"];
				var selectorMcoDictionary = selectorMcos == null ? null : ((IList)selectorMcos).Cast<string>().ToList().ToDictionary(key => key, key => string.Empty);
				var ticketsToRemove = ticket1.XPathSelectElements(mco.Metadata.Identifier.Id, ticket1.NsMgr);

				// Only the first list in the item's value is compared with the existing entries.
				var newSelectorMcos = mco.Value as Collection<List<Mco>>;
				var mcoList = newSelectorMcos.FirstOrDefault();

				// An entry matches when at least one selector Mco is present in the list and every
				// present selector's value equals the entry's text at that selector's XPath; Any
				// stops at the first match, so that entry's URI is used.
				selectorParameterExist = ticketsToRemove.Any(childNode =>
					{
						var selectorMcosExist = mcoList.Where(mc => selectorMcoDictionary.Keys.Any(key => key == mc.Name)).ToList();
						if (selectorMcosExist.Count == 0 || selectorMcosExist.Any(selectorMcoExist => childNode.XPathSelectElement(selectorMcoExist.Metadata.Identifier.Id, ticket1.NsMgr) == null))
						{
							return false;
						}

						if (selectorMcosExist.All(selectorMcoExist => selectorMcoExist.Value.ToString() == childNode.XPathSelectElement(selectorMcoExist.Metadata.Identifier.Id, ticket1.NsMgr).Value))
						{
							// ResourceURI is read with the dd prefix first and the cpjob prefix
							// second, each only when that prefix is declared in the namespace
							// manager.
							if (ticket1.NsMgr.HasNamespace("dd:ResourceURI".Split(':').FirstOrDefault())
									&& childNode.XPathSelectElement("dd:ResourceURI", ticket1.NsMgr) != null)
							{
								this.url = childNode.XPathSelectElement("dd:ResourceURI", ticket1.NsMgr).Value;

								// Any address already set by an earlier item is replaced.
								this.Pipeline.Parameters.Remove("mcoResourceUriForUpdate");
								this.Pipeline.Parameters.Add("mcoResourceUriForUpdate", this.url);
							}
							else if (ticket1.NsMgr.HasNamespace("cpjob:ResourceURI".Split(':').FirstOrDefault())
										 && childNode.XPathSelectElement("cpjob:ResourceURI", ticket1.NsMgr) != null)
							{
								this.url = childNode.XPathSelectElement("cpjob:ResourceURI", ticket1.NsMgr).Value;

								this.Pipeline.Parameters.Remove("mcoResourceUriForUpdate");
								this.Pipeline.Parameters.Add("mcoResourceUriForUpdate", this.url);
							}

							return true;
						}

						return false;
					});
			}

			if (selectorParameterExist
				&& this.McoAttributeList.Contains(McoAttribute.RemoveSelectorId))
			{
				// For a matched entry with RemoveSelectorId, the ResourceURI Mco is dropped from
				// the first list before the content is built, so it is not written into the
				// ticket.
				var mcos = mco.Value as Collection<List<Mco>>;
				var mcoList = mcos.FirstOrDefault();
				var resourceUri = mcoList.SingleOrDefault(x => x.Name == "ResourceURI");

				if (resourceUri != null)
				{
					mcoList.Remove(resourceUri);
				}
			}

			if (!selectorParameterExist && this.McoAttributeList.Contains(McoAttribute.UseHttpPostOnCreate))
			{
				this.methodType = "HttpPost";

				this.Pipeline.Parameters.Remove("setOperation");
				this.Pipeline.Parameters.Add("setOperation", this.methodType);
			}
		}

		/// <summary>
		/// Adds the elements of the specified XPath expression to the document if they are not already present
		/// </summary>
		/// <param name="xpath">The XPath expression containing the elements to be added if they are not already present</param>
		private void AddXPathElements(EapXmlDocument document, string xpath) => this.AddXPathElements(document, document, xpath);

		/// <summary>
		/// Recursively adds the specified element and its descendants to the specified parent element
		/// </summary>
		/// <param name="parent">The parent element to add to</param>
		/// <param name="xpath">The XPath expression containing the elements to be added if they are not already present</param>
		private void AddXPathElements(EapXmlDocument document, XmlNode parent, string xpath)
		{
			// Handles one segment per call, creating it under parent only when SelectSingleNode
			// finds none; an unprefixed segment takes the manager's default namespace. For
			// example, "dd:A/dd:B" reuses or creates A, then B inside it, and the next call gets
			// an empty path and returns.
			var tags = xpath.Trim('/').Split('/');
			var currentElementName = tags.First();

			if (string.IsNullOrEmpty(currentElementName)) return;

			var currentTagParts = currentElementName.Split(':');
			var prefix = currentTagParts.Length > 1 ? currentTagParts[0] : string.Empty;
			var currentTag = currentTagParts.Length > 1 ? currentTagParts[1] : currentTagParts[0];
			var nsPrefix = string.IsNullOrEmpty(prefix) ? document.NsMgr.DefaultNamespace : document.NsMgr.LookupNamespace(prefix);

			var currentInnerElement = parent.SelectSingleNode(currentElementName, document.NsMgr);

			if (currentInnerElement == null)
			{
				currentInnerElement = parent.AppendChild(document.CreateElement(prefix, currentTag, nsPrefix));
			}

			var nextPath = string.Join("/", tags.Skip(1).ToArray());

			this.AddXPathElements(document, currentInnerElement, nextPath);
		}
	}
}
