namespace EapXmlRepository
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;

    /// <summary>
    /// An XmlDocument loaded from the XML data files, with a namespace manager for its declared namespaces and
    /// the prefix of its default namespace.
    /// </summary>
    public class EapXmlDocument : XmlDocument
    {
        public XmlNamespaceManager NsMgr { get; private set; } = new XmlNamespaceManager(new NameTable());

        public string DefaultPrefix { get; private set; }

        /// <summary>
        /// Loads an XML data file and validates it against its schema.
        /// </summary>
        public void LoadAndValidateFiles(object owner, string xmlName, string xsdName)
        {
            try
            {
                using (var xml = EapXml.GetResourceStream(owner, xmlName))
                {
                    Load(xml.InnerStream);
                }
            }
            catch (EapXmlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new EapXmlException("Unable to load XML data file " + xmlName + ": " + e.Message, e);
            }

            XmlSchemaSet schemas = EapXml.LoadSchemas(owner, xsdName);
            if (schemas != null)
            {
                Schemas = schemas;
                Validate((sender, e) =>
                {
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        throw new EapXmlException("XML data file " + xmlName + " does not conform to " + xsdName + ": " + e.Message, e.Exception);
                    }
                });
            }

            SetNamespaces();
            EapXml.NoteVersion(DocumentElement?.GetAttribute("version"));
        }

        /// <summary>
        /// Gets a copy of this document as an EapXDocument.
        /// </summary>
        public EapXDocument ToXDocument
        {
            get
            {
                using (var reader = new XmlNodeReader(this))
                {
                    return new EapXDocument(XDocument.Load(reader));
                }
            }
        }

        /// <summary>
        /// Creates an EapXmlDocument holding a copy of the document.
        /// </summary>
        internal static EapXmlDocument From(XDocument document)
        {
            var created = new EapXmlDocument();
            using (var reader = document.CreateReader())
            {
                created.Load(reader);
            }

            created.SetNamespaces();
            return created;
        }

        /// <summary>
        /// Appends an element in the default namespace holding the value to the document element.
        /// </summary>
        /// <returns>false when the document has no document element.</returns>
        public bool AddNodeValueToDoc(string elementName, string value)
        {
            if (DocumentElement == null)
            {
                return false;
            }

            var element = CreateElement(DefaultPrefix, elementName, DocumentElement.NamespaceURI);
            element.InnerText = value;
            DocumentElement.AppendChild(element);
            return true;
        }

        private void SetNamespaces()
        {
            var root = DocumentElement == null ? null : XElement.Parse(DocumentElement.OuterXml);
            string prefix;
            NsMgr = EapXml.CreateNamespaceManager(root, root, out prefix);
            DefaultPrefix = prefix;
        }
    }
}
