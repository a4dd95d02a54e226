using System.Xml;
using System.Xml.XPath;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Loads the specified XML file and returns an XmlDocument.
    /// </summary>
    public class XmlFileLoader : IXmlFileLoader
    {
        /// <summary>
        /// Loads the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The XmlDocument</returns>
        public IXPathNavigable Load(string path)
        {
            // Parse and file errors from XmlDocument.Load reach the caller unchanged.
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }
    }
}
