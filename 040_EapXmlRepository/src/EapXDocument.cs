namespace EapXmlRepository
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// An XDocument that carries a namespace manager for its declared namespaces and the prefix of its default namespace.
    /// </summary>
    public class EapXDocument : XDocument
    {
        public EapXDocument(XDocument document)
            : base(document)
        {
            string prefix;
            NsMgr = EapXml.CreateNamespaceManager(this, Root, out prefix);
            DefaultNsPrefix = prefix;
        }

        public XmlNamespaceManager NsMgr { get; private set; }

        public string DefaultNsPrefix { get; private set; }

        /// <summary>
        /// Gets a copy of this document as an EapXmlDocument.
        /// </summary>
        public EapXmlDocument ToXmlDocument
        {
            get { return EapXmlDocument.From(this); }
        }

        /// <summary>
        /// Parses XML text into an EapXDocument.
        /// </summary>
        public static new EapXDocument Load(string xml)
        {
            return new EapXDocument(XDocument.Parse(xml));
        }

        /// <summary>
        /// Parses XML text into an XmlDocument.
        /// </summary>
        public static XmlDocument CreateXmlDocument(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// Removes the characters that XML 1.0 does not allow.
        /// </summary>
        public static string SanitizeXmlString(string xml)
        {
            if (xml == null)
            {
                return null;
            }

            var buffer = new StringBuilder(xml.Length);
            for (int i = 0; i < xml.Length; i++)
            {
                char c = xml[i];
                if (char.IsHighSurrogate(c) && i + 1 < xml.Length && char.IsLowSurrogate(xml[i + 1]))
                {
                    buffer.Append(c).Append(xml[++i]);
                }
                else if (XmlConvert.IsXmlChar(c))
                {
                    buffer.Append(c);
                }
            }

            return buffer.ToString();
        }

        public XElement XPathSelectElement(string xpath)
        {
            return System.Xml.XPath.Extensions.XPathSelectElement(this, xpath, NsMgr);
        }

        public XElement XPathSelectElement(string xpath, IXmlNamespaceResolver resolver)
        {
            return System.Xml.XPath.Extensions.XPathSelectElement(this, xpath, resolver);
        }

        public IEnumerable<XElement> XPathSelectElements(string xpath)
        {
            return System.Xml.XPath.Extensions.XPathSelectElements(this, xpath, NsMgr);
        }

        public IEnumerable<XElement> XPathSelectElements(string xpath, IXmlNamespaceResolver resolver)
        {
            return System.Xml.XPath.Extensions.XPathSelectElements(this, xpath, resolver);
        }
    }
}
