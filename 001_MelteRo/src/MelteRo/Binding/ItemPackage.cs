using System.Xml;
using System.Xml.Linq;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// A PackageItem of BindingItems.xml: its binding names the package (and document) to create.
    /// </summary>
    public class ItemPackage : EapItem
    {
        public ItemPackage(XElement itemElement, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
            : base(itemElement, nsMgr, pathBuild)
        {
        }
    }
}
