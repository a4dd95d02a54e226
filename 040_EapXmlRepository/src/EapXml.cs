namespace EapXmlRepository
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.XPath;

    /// <summary>
    /// Access to the XML data files (transforms, binding items, supported devices, packages) and helpers to read their nodes.
    /// </summary>
    public static class EapXml
    {
        /// <summary>
        /// The prefix given to a document's default (unprefixed) namespace.
        /// </summary>
        internal const string DefaultPrefixForDefaultNamespace = "eap";

        private static string xmlDataDirectory;

        /// <summary>
        /// Gets or sets the directory of the XML data files. When it was not set, the files are looked for in
        /// eap/xml/ beside this assembly, then beside the owner's assembly.
        /// </summary>
        public static string XmlDataDirectory
        {
            get { return xmlDataDirectory ?? Path.Combine(Path.GetDirectoryName(typeof(EapXml).Assembly.Location), "eap", "xml") + Path.DirectorySeparatorChar; }
            set { xmlDataDirectory = value; }
        }

        /// <summary>
        /// Gets the version of the XML data: the "version" attribute of the root of the data documents loaded.
        /// </summary>
        public static string XmlDataVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Loads an XML data file, validates it against its schema and returns it.
        /// </summary>
        public static EapXDocument LoadEapXDocument(object owner, string xmlName, string xsdName)
        {
            XDocument document;
            try
            {
                using (var xml = GetResourceStream(owner, xmlName))
                {
                    document = XDocument.Load(xml.InnerStream, LoadOptions.SetLineInfo);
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

            XmlSchemaSet schemas = LoadSchemas(owner, xsdName);
            if (schemas != null)
            {
                document.Validate(schemas, (sender, e) =>
                {
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        throw new EapXmlException("XML data file " + xmlName + " does not conform to " + xsdName + ": " + e.Message, e.Exception);
                    }
                });
            }

            NoteVersion(document.Root?.Attribute("version")?.Value);
            return new EapXDocument(document);
        }

        /// <summary>
        /// Opens an XML data resource by name: from the XML data directory, from eap/xml/ beside the owner's
        /// assembly, or embedded in the owner's assembly.
        /// </summary>
        public static XmlResourceStream GetResourceStream(object owner, string name)
        {
            var stream = TryGetResourceStream(owner, name);
            if (stream == null)
            {
                throw new EapXmlException("XML data resource not found: " + name + " (looked in " + XmlDataDirectory + ")");
            }

            return stream;
        }

        /// <summary>
        /// The text of the element under node, or null when there is none.
        /// </summary>
        public static string NodeValueAsString(XPathNavigator node, XPathBuilder pathBuilder, string elementName, XmlNamespaceManager nsMgr)
        {
            return node.SelectSingleNode(pathBuilder.QualifiedXPath(false, elementName), nsMgr)?.Value;
        }

        /// <summary>
        /// The integer value of the node the path selects, or 0 when there is none.
        /// </summary>
        public static int NodeValueAsInt(XmlNamespaceManager nsMgr, XPathNavigator node, string xpath)
        {
            var found = node.SelectSingleNode(xpath, nsMgr);
            return found == null ? 0 : found.ValueAsInt;
        }

        /// <summary>
        /// The enumeration value named by the node the path selects, or the enumeration's default when there is none.
        /// </summary>
        public static object NodeValueAsEnum(XmlNamespaceManager nsMgr, XPathNavigator node, string xpath, Type enumType, bool ignoreCase)
        {
            var found = node.SelectSingleNode(xpath, nsMgr);
            if (found == null)
            {
                return Activator.CreateInstance(enumType);
            }

            try
            {
                return Enum.Parse(enumType, found.Value.Trim(), ignoreCase);
            }
            catch (ArgumentException e)
            {
                throw new EapXmlDocumentException("'" + found.Value + "' is not a " + enumType.Name + " (" + xpath + ")", e);
            }
        }

        internal static XmlSchemaSet LoadSchemas(object owner, string xsdName)
        {
            if (string.IsNullOrEmpty(xsdName))
            {
                return null;
            }

            using (var xsd = TryGetResourceStream(owner, xsdName))
            {
                if (xsd == null)
                {
                    return null;
                }

                var schemas = new XmlSchemaSet();
                schemas.Add(null, XmlReader.Create(xsd.InnerStream));
                return schemas;
            }
        }

        /// <summary>
        /// A namespace manager holding every namespace the document declares; the default namespace is given the
        /// prefix returned in defaultPrefix (the root element's own prefix when it has one).
        /// </summary>
        internal static XmlNamespaceManager CreateNamespaceManager(XNode document, XElement root, out string defaultPrefix)
        {
            var nsMgr = new XmlNamespaceManager(new NameTable());
            defaultPrefix = null;
            if (root == null)
            {
                return nsMgr;
            }

            foreach (var declaration in root.DescendantsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration))
            {
                string prefix = declaration.Name.Namespace == XNamespace.None ? DefaultPrefixForDefaultNamespace : declaration.Name.LocalName;
                if (declaration.Name.Namespace == XNamespace.None && string.IsNullOrEmpty(nsMgr.DefaultNamespace))
                {
                    nsMgr.AddNamespace(string.Empty, declaration.Value);
                }

                if (nsMgr.LookupNamespace(prefix) == null)
                {
                    nsMgr.AddNamespace(prefix, declaration.Value);
                }
            }

            defaultPrefix = root.GetPrefixOfNamespace(root.Name.Namespace);
            if (string.IsNullOrEmpty(defaultPrefix))
            {
                defaultPrefix = DefaultPrefixForDefaultNamespace;
                if (nsMgr.LookupNamespace(defaultPrefix) == null)
                {
                    nsMgr.AddNamespace(defaultPrefix, root.Name.NamespaceName);
                }
            }

            return nsMgr;
        }

        internal static void NoteVersion(string version)
        {
            if (!string.IsNullOrEmpty(version))
            {
                XmlDataVersion = version;
            }
        }

        private static XmlResourceStream TryGetResourceStream(object owner, string name)
        {
            Assembly ownerAssembly = owner == null ? null : (owner as Type ?? owner.GetType()).Assembly;
            var directories = new[]
            {
                XmlDataDirectory,
                ownerAssembly == null ? null : Path.Combine(Path.GetDirectoryName(ownerAssembly.Location), "eap", "xml"),
                ownerAssembly == null ? null : Path.GetDirectoryName(ownerAssembly.Location),
            };
            foreach (var directory in directories.Where(d => !string.IsNullOrEmpty(d)))
            {
                string path = Path.Combine(directory, name);
                if (File.Exists(path))
                {
                    return new XmlResourceStream(name, File.OpenRead(path));
                }
            }

            if (ownerAssembly != null)
            {
                string resource = ownerAssembly.GetManifestResourceNames()
                    .FirstOrDefault(r => r == name || r.EndsWith("." + name, StringComparison.Ordinal));
                if (resource != null)
                {
                    return new XmlResourceStream(name, ownerAssembly.GetManifestResourceStream(resource));
                }
            }

            return null;
        }
    }
}
