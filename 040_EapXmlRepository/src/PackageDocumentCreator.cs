namespace EapXmlRepository
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Creates a document of a package from PackageDocumentDescriptions.xml and fills in its placeholders.
    /// A package holds documents; a document holds the XML (one element) or text (JSON) to send, with
    /// ValueHint elements (attributes name and type) where values go:
    /// <code>
    /// &lt;PackageDocumentDescriptions xmlns="urn:eap:packages"&gt;
    ///   &lt;Package id="Common.MarginSettings"&gt;
    ///     &lt;Document id="SetMargins" default="true"&gt;
    ///       &lt;m:Margins xmlns:m="urn:device"&gt;&lt;m:Top&gt;&lt;ValueHint name="TopMargin" type="StringType"/&gt;&lt;/m:Top&gt;&lt;/m:Margins&gt;
    ///     &lt;/Document&gt;
    ///   &lt;/Package&gt;
    /// &lt;/PackageDocumentDescriptions&gt;
    /// </code>
    /// A hint's value replaces its placeholder; a list value repeats the placeholder's parent element once per item.
    /// </summary>
    public class PackageDocumentCreator
    {
        public const string PackageDocumentDescriptionsXml = "PackageDocumentDescriptions.xml";
        public const string PackageDocumentDescriptionsSchema = "EapCommonXml.xsd";
        private const string PackageElement = "Package";
        private const string DocumentElement = "Document";
        private const string ValueHintElement = "ValueHint";

        private static readonly object LoadLock = new object();
        private static EapXDocument descriptions;

        private readonly XElement package;
        private XElement document;

        public PackageDocumentCreator(string packageId)
        {
            PackageId = packageId;
            package = Descriptions.Root?.Elements().FirstOrDefault(e => e.Name.LocalName == PackageElement && (string)e.Attribute("id") == packageId);
            if (package == null)
            {
                throw new EapXmlException("Package " + packageId + " not found in " + PackageDocumentDescriptionsXml);
            }
        }

        public string PackageId { get; private set; }

        /// <summary>
        /// Gets the created document: the XML of its element, or its text.
        /// </summary>
        public string CreatedDocumentString
        {
            get
            {
                if (document == null)
                {
                    return null;
                }

                var root = document.Elements().FirstOrDefault();
                return root == null ? document.Value : root.ToString();
            }
        }

        private static EapXDocument Descriptions
        {
            get
            {
                lock (LoadLock)
                {
                    return descriptions ?? (descriptions = EapXml.LoadEapXDocument(typeof(PackageDocumentCreator), PackageDocumentDescriptionsXml, PackageDocumentDescriptionsSchema));
                }
            }
        }

        /// <summary>
        /// Creates the package's default document (the one marked default="true", else the first).
        /// </summary>
        public void CreateDocument()
        {
            var documents = package.Elements().Where(e => e.Name.LocalName == DocumentElement).ToList();
            var found = documents.FirstOrDefault(e => (string)e.Attribute("default") == "true") ?? documents.FirstOrDefault();
            if (found == null)
            {
                throw new EapXmlException("Package " + PackageId + " has no document");
            }

            document = new XElement(found);
        }

        /// <summary>
        /// Creates the package's document with this id.
        /// </summary>
        public void CreateDocument(string documentId)
        {
            var found = package.Elements().FirstOrDefault(e => e.Name.LocalName == DocumentElement && (string)e.Attribute("id") == documentId);
            if (found == null)
            {
                throw new EapXmlException("Document " + documentId + " not found in package " + PackageId);
            }

            document = new XElement(found);
        }

        /// <summary>
        /// The placeholders of the created document not yet resolved, by hint name.
        /// </summary>
        public Dictionary<string, ValueHint> GetValueHints()
        {
            var hints = new Dictionary<string, ValueHint>();
            foreach (var placeholder in Placeholders())
            {
                string name = (string)placeholder.Attribute("name");
                if (name != null && !hints.ContainsKey(name))
                {
                    hints.Add(name, new ValueHint(name, (string)placeholder.Attribute("type") ?? string.Empty));
                }
            }

            return hints;
        }

        /// <summary>
        /// The placeholders of one type (for example ItemReference or XFormReference), by hint name.
        /// </summary>
        public Dictionary<string, ValueHint> GetValueHintsForType(string hintType)
        {
            return GetValueHints().Where(h => h.Value.HintType == hintType).ToDictionary(h => h.Key, h => h.Value);
        }

        /// <summary>
        /// Puts the values of the hints that have one in place of their placeholders; the others stay.
        /// </summary>
        public void ResolveNodes(Dictionary<string, ValueHint> valueHints)
        {
            foreach (var hint in valueHints.Values.Where(h => h.HintValue != null))
            {
                Resolve(hint.HintName, hint.HintValue);
            }
        }

        /// <summary>
        /// Puts the values of the hints in place of their placeholders; placeholders left without a value become empty.
        /// </summary>
        public void ResolveAndFinalize(Dictionary<string, ValueHint> valueHints)
        {
            ResolveNodes(valueHints);
            foreach (var placeholder in Placeholders().ToList())
            {
                placeholder.Remove();
            }
        }

        private IEnumerable<XElement> Placeholders()
        {
            if (document == null)
            {
                throw new EapXmlException("No document created for package " + PackageId);
            }

            return document.Descendants().Where(e => e.Name.LocalName == ValueHintElement && e.Name.Namespace == document.Name.Namespace);
        }

        private void Resolve(string hintName, object value)
        {
            foreach (var placeholder in Placeholders().Where(p => (string)p.Attribute("name") == hintName).ToList())
            {
                var values = value as IEnumerable<string>;
                var parent = placeholder.Parent;
                if (value is string || values == null || parent == document)
                {
                    placeholder.ReplaceWith(new XText(values != null && !(value is string) ? string.Join(",", values) : value.ToString()));
                    continue;
                }

                // A list repeats the element that holds the placeholder, once per item.
                foreach (var item in values)
                {
                    var copy = new XElement(parent);
                    copy.Descendants().First(e => e.Name == placeholder.Name && (string)e.Attribute("name") == hintName).ReplaceWith(new XText(item));
                    parent.AddBeforeSelf(copy);
                }

                parent.Remove();
            }
        }
    }
}
