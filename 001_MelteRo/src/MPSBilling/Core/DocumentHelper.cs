/*
 * Creates, loads and edits XmlDocument trees for appliance messages: new documents with an XML
 * declaration and optionally an internal DTD, helpers that append text, empty or CDATA child
 * elements and return them for chaining, and lookups of a first matching element by tag name,
 * XPath or parent name. It holds no state, so callers create a fresh instance each time.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Linq;
using EapNetworkLib.EapLog;
using MPSBilling.Printers.Common;

namespace MPSBilling.Core
{
	public class DocumentHelper
	{
		public XmlDocument CreateDocumentForUsageCollection(out XmlElement rootNodeUsageCollection)
		{
			XmlDocument doc = new XmlDocument();

			// Build XML Declaration
			XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

			// Build UsageCollection Element
			rootNodeUsageCollection = doc.CreateElement(ApplianceDefs.kUSAGE_COLLECTION);

			// The root is appended first because InsertBefore needs a node that is already a child
			// of the document as its reference.
			doc.AppendChild(rootNodeUsageCollection);

			// Insert XML Declaration
			doc.InsertBefore(xmlDeclaration, rootNodeUsageCollection);

			return doc;
		}

		public virtual XmlDocument CreateDocumentWithInternalDtd(string dtd)
		{
			XmlDocument doc = new XmlDocument();

			// Build XML Declaration
			XmlDeclaration xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
			// build the Document Type (DTD)
			XmlDocumentType docType = doc.CreateDocumentType(ApplianceDefs.kUSAGE_COLLECTION, null, null, dtd);
			// get the Root Element
			XmlElement root = doc.DocumentElement;
			//append XML Declaration
			doc.InsertBefore(xmlDeclaration, root);

			//append the DTD
			doc.InsertBefore(docType, root);

			return doc;
		}

		public virtual XmlElement AddTextNode(XmlElement toNode, string nodeName, string nodeValue, XmlDocument doc)
		{
			XmlElement childNode;
			childNode = doc.CreateElement(nodeName);
			// A null value leaves an empty element; any other value is trimmed of surrounding
			// whitespace.
			if (nodeValue != null)
			{
				childNode.InnerText = nodeValue.Trim();
			}
			toNode.AppendChild(childNode);
			return childNode;
		}

		public virtual XmlElement AddElementNode(XmlNode toNode, string nodeName, XmlDocument doc)
		{
			XmlElement childNode;
			childNode = doc.CreateElement(nodeName);
			toNode.AppendChild(childNode);
			return childNode;
		}

		public virtual XmlNode AddCdataNode(XmlNode toNode, string nodeName, string nodeValue, XmlDocument doc)
		{
			// The CDATA section is wrapped in an element of the same name, and that element, not
			// the CDATA node, is returned.
			XmlElement parent = doc.CreateElement(nodeName);
			XmlNode childNode = doc.CreateNode(XmlNodeType.CDATA, nodeName, null);
			childNode.InnerText = nodeValue;
			parent.AppendChild(childNode);
			toNode.AppendChild(parent);
			return parent;
		}

		public XmlElement GetFirstElementsByTagName(string tag, XmlDocument doc)
		{
			// Returns null when no element has the tag.
			return doc.GetElementsByTagName(tag).Cast<XmlElement>().FirstOrDefault();
		}

		public XmlElement GetFirstElementsByXPath(string xpath, XmlDocument doc)
		{
			try
			{
				XPathNodeIterator iterator = doc.CreateNavigator().Select(xpath);
				iterator.MoveNext();
				XmlElement matchingElement = null;
				if (iterator.Current != null)
				{
					// The as cast gives null when the match is not an element, such as an
					// attribute or text node.
					matchingElement = iterator.Current.UnderlyingObject as XmlElement;
				}
				return matchingElement;
			}
			catch (Exception e)
			{
				// An invalid XPath is logged as a warning and yields null instead of throwing.
				EapMPSBillingLog.Warn("src=Core.DocumentHelper method=GetFirstElementsByXPath message=Encountered exception - " + e.Message);
			}
			return null;
		}

		public XmlElement GetFirstElementsByTagName(string tag, XmlDocument doc, string parentNode)
		{
			foreach (XmlNode node in doc.GetElementsByTagName(tag))
			{
				// Parent name is compared ignoring case, and the first match in document order
				// wins.
				if (node != null && node.ParentNode != null && node.ParentNode.Name.Equals(parentNode, StringComparison.InvariantCultureIgnoreCase))
				{
					return (XmlElement) node;
				}
			}
			return null;
		}

		public XmlDocument LoadNonValidated(string doc)
		{

			XmlReader reader = null;
			XmlDocument xmlDoc;
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.None;
				reader = XmlReader.Create(new StringReader(doc), settings);
				xmlDoc = new XmlDocument();
				xmlDoc.Load(reader);
			}
			finally
			{
				// The reader is closed even when Load throws; the parse exception still goes to
				// the caller.
				if (reader != null)
				{
					reader.Close();
				}
			}
			return xmlDoc;
		}
	}
}
