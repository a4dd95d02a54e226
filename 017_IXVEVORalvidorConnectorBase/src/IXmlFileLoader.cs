namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Xml.XPath;

    /// <summary>
    /// XmlFileLoader manages loading a signed XML document off of the file system.
    /// </summary>
    public interface IXmlFileLoader
    {
        /// <summary>
        /// Loads a signed certificate.
        /// </summary>
        /// <param name="path">the path to an xml file (imagelist)</param>
        /// <returns>the manifest</returns>
        IXPathNavigable Load(string path);
    }
}
