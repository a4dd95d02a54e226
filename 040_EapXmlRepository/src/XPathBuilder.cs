namespace EapXmlRepository
{
    using System.Linq;

    /// <summary>
    /// Builds XPath expressions whose element names are qualified with the document's default namespace prefix.
    /// </summary>
    public class XPathBuilder
    {
        public XPathBuilder(string defaultNsPrefix)
        {
            DefaultNsPrefix = defaultNsPrefix;
        }

        public string DefaultNsPrefix { get; private set; }

        /// <summary>
        /// Qualifies the element names and joins them with "/"; a rooted path starts at the document root.
        /// </summary>
        public string QualifiedXPath(bool rooted, params string[] elements)
        {
            string path = string.Join("/", elements.Select(Qualify));
            return rooted ? "/" + path : path;
        }

        /// <summary>
        /// A path that finds the (qualified) elements at any depth, from the root or from the current node.
        /// </summary>
        public string QualifiedXPathRecursiveDescendant(bool rooted, params string[] elements)
        {
            return (rooted ? "//" : ".//") + string.Join("/", elements.Select(Qualify));
        }

        /// <summary>
        /// A predicate that selects elements by an attribute: equal to the value when exact, else containing it.
        /// </summary>
        public string AttributeSearchString(string attributeName, bool exactMatch, string value)
        {
            string literal = value.Contains("'") ? "\"" + value + "\"" : "'" + value + "'";
            return exactMatch
                ? "[@" + attributeName + "=" + literal + "]"
                : "[contains(@" + attributeName + "," + literal + ")]";
        }

        private string Qualify(string element)
        {
            if (string.IsNullOrEmpty(DefaultNsPrefix) || element.Contains(":") || element.StartsWith("@") || element == "." || element == "..")
            {
                return element;
            }

            return DefaultNsPrefix + ":" + element;
        }
    }
}
