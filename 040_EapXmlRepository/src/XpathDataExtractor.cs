namespace EapXmlRepository
{
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Reads values out of XML text by XPath.
    /// </summary>
    public static class XpathDataExtractor
    {
        /// <summary>
        /// The text of the first node the path selects, or null when there is none.
        /// </summary>
        public static string GetXpathValue(string xml, string xpath)
        {
            var node = EapXDocument.CreateXmlDocument(xml).SelectSingleNode(xpath);
            if (node == null)
            {
                return null;
            }

            // An element with child elements gives its inner XML (for example a SOAP body), any other node its text.
            return node.ChildNodes.OfType<XmlElement>().Any() ? node.InnerXml : node.InnerText;
        }

        /// <summary>
        /// The nodes the path selects.
        /// </summary>
        public static XmlNodeList GetXmlNodeList(string xml, string xpath)
        {
            return EapXDocument.CreateXmlDocument(xml).SelectNodes(xpath);
        }

        /// <summary>
        /// The XML text with every namespace declaration and prefix removed.
        /// </summary>
        public static string RemoveAllNamespaces(string xml)
        {
            return RemoveAllNamespaces(XElement.Parse(xml)).ToString();
        }

        private static XElement RemoveAllNamespaces(XElement element)
        {
            var stripped = new XElement(element.Name.LocalName);
            stripped.Add(element.Attributes()
                .Where(a => !a.IsNamespaceDeclaration)
                .Select(a => new XAttribute(a.Name.LocalName, a.Value)));
            foreach (var node in element.Nodes())
            {
                var child = node as XElement;
                stripped.Add(child != null ? RemoveAllNamespaces(child) : node);
            }

            return stripped;
        }
    }
}
