/*
 * Builds and reads the XML documents for usage collection on top of System.Xml.
 * CreateDocumentForUsageCollection makes an empty document whose root element is named by
 * ApplianceDefs.kUSAGE_COLLECTION and hands that root back through the out parameter. The Add
 * helpers then hang child elements off it. The lookup helpers return the first matching element,
 * or null when there is none. LoadNonValidated parses an XML string without validation.
 */
using static EapNetworkLib.EapLog;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace MelteRo.Steps.MpsBilling.Core
{
    public static class DocumentHelper
    {
        public static XmlDocument CreateDocumentForUsageCollection(out XmlElement rootNodeUsageCollection)
        {
            // Setting XmlResolver to null stops the document from fetching external resources such
            // as a referenced DTD.
            var doc = new XmlDocument
            {
                XmlResolver = null // disable dtd resolving
            };

            var xmlDeclaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

            // Create root element
            rootNodeUsageCollection = doc.CreateElement(Printers.Common.ApplianceDefs.kUSAGE_COLLECTION);
            doc.AppendChild(rootNodeUsageCollection);
            // The root is appended first and the declaration is then inserted before it, so the
            // declaration ends up as the document's first child.
            doc.InsertBefore(xmlDeclaration, rootNodeUsageCollection);

            return doc;
        }

        public static XmlElement AddTextNode(XmlElement toNode, string nodeName, string nodeValue, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(nodeName);
            // A null value leaves the new element empty; any other value is trimmed, so " 12 " is
            // stored as "12".
            if (nodeValue != null)
            {
                node.InnerText = nodeValue.Trim();
            }
            toNode.AppendChild(node);
            return node;
        }

        public static XmlElement AddElementNode(XmlNode toNode, string nodeName, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(nodeName);
            toNode.AppendChild(node);
            return node;
        }

        /// <summary>
        /// The value goes into a CDATA section inside the new element, so characters such as &lt;
        /// and &amp; need no escaping.
        /// </summary>
        public static void AddCdataNode(XmlNode toNode, string nodeName, string nodeValue, XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(nodeName);
            XmlNode cdataNode = doc.CreateNode(XmlNodeType.CDATA, nodeName, null);
            cdataNode.InnerText = nodeValue;
            node.AppendChild(cdataNode);
            toNode.AppendChild(node);
        }

        public static XmlElement GetFirstElementsByTagName(string tag, XmlDocument doc)
        {
            // Returns null when no element has the tag; otherwise the first one in document order.
            return doc.GetElementsByTagName(tag).Cast<XmlElement>().FirstOrDefault();
        }

        public static XmlElement GetFirstElementsByXPath(string xpath, XmlDocument doc)
        {
            try
            {
                XPathNodeIterator iterator = doc.CreateNavigator().Select(xpath);
                iterator.MoveNext();
                XmlElement element = null;
                // An expression that matches nothing leaves Current null. A match that is not an
                // element, such as an attribute or text node, is turned into null by the "as"
                // cast.
                if (iterator.Current != null)
                {
                    element = iterator.Current.UnderlyingObject as XmlElement;
                }
                return element;
            }
            catch (Exception ex)
            {
                // A malformed XPath expression is logged as a warning and the method returns null
                // instead of throwing.
                EapMpsBillingLog.Warn("src=DocumentHelper, method=GetFirstElementsByXPath, message=" + ex.Message);
            }

            return null;
        }

        public static XmlDocument LoadNonValidated(string doc)
        {
            XmlReader xmlReader = null;
            XmlDocument newDoc;

            try
            {
                var xmlReaderSettings = new XmlReaderSettings { ValidationType = ValidationType.None };
                xmlReader = XmlReader.Create(new StringReader(doc), xmlReaderSettings);
                newDoc = new XmlDocument();
                // Parse errors are not caught here and reach the caller; the finally block still
                // closes the reader.
                newDoc.Load(xmlReader);
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
            }

            return newDoc;
        }
    }
}
