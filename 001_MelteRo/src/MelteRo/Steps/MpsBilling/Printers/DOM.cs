/*
 * Holds one XmlDocument, created empty in the constructor, with helpers that create elements from
 * it, append them under a given parent, and serialize the whole document through format. Nodes
 * built by these helpers belong to this document, so they can be appended anywhere inside it.
 */
using System;
using System.Xml;

namespace MelteRo.Steps.MpsBilling.Printers
{
	[Serializable]
	public class DOM
	{
		private readonly XmlDocument _doc;

		/// <summary>
		/// Returns the document element, skipping any declaration before it. A document without
		/// an element returns its first child, which after the setup below is the XML declaration.
		/// </summary>
		public virtual XmlNode RootNode
		{
			get
			{
				XmlDocument document = Document;
				XmlNode firstChild = document.DocumentElement ?? document.FirstChild;
				if (firstChild == null)
				{
					document.InsertBefore(document.CreateXmlDeclaration("1.0", "UTF-8", null), document.DocumentElement);
					firstChild = document.FirstChild;
				}
				return firstChild;
			}
		}

		public virtual XmlDocument Document
		{
			get
			{
				return _doc;
			}
		}

		public DOM()
		{
			_doc = new XmlDocument();
		}

		/// <summary>
		/// Returns the markup of the whole document, including any declaration that RootNode
		/// inserted.
		/// </summary>
		public virtual string format()
		{
			return _doc.OuterXml;
		}

		public virtual XmlElement addTextNode(XmlNode node, string nodeName, string nodeText)
		{
			XmlElement xmlElement = _doc.CreateElement(nodeName);
			xmlElement.InnerText = nodeText;
			node.AppendChild(xmlElement);
			return xmlElement;
		}

		public virtual XmlNode addNamedNode(XmlNode node, string nodeName)
		{
			XmlElement xmlElement = _doc.CreateElement(nodeName);
			node.AppendChild(xmlElement);
			return xmlElement;
		}

		public virtual XmlElement addNamedElement(XmlElement node, string nodeName)
		{
			XmlElement xmlElement = _doc.CreateElement(nodeName);
			node.AppendChild(xmlElement);
			return xmlElement;
		}

		/// <summary>
		/// The element is owned by this document but not attached; pass it to addCreatedNamedNode
		/// to place it.
		/// </summary>
		public virtual XmlElement createNamedNode(string nodeName)
		{
			return _doc.CreateElement(nodeName);
		}

		/// <summary>
		/// Appends createdNode and returns the parent, not the appended node; the cast throws
		/// InvalidCastException when the parent is not an XmlElement, for example the document
		/// itself.
		/// </summary>
		public virtual XmlElement addCreatedNamedNode(XmlNode node, XmlNode createdNode)
		{
			node.AppendChild(createdNode);
			return (XmlElement)node;
		}
	}
}
