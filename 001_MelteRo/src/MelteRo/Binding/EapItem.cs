using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// An item of BindingItems.xml (a configuration item or a package item): its id, name and binding hints.
    /// A value is read from the item's attribute of that name (in any namespace) or from its child element.
    /// </summary>
    public abstract class EapItem
    {
        /// <summary>
        /// Reads the item's id, name and binding hints.
        /// </summary>
        /// <param name="itemElement">The item's element.</param>
        /// <param name="nsMgr">The namespace manager of BindingItems.xml.</param>
        /// <param name="pathBuild">The path builder of BindingItems.xml.</param>
        protected EapItem(XElement itemElement, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
        {
            ItemElement = itemElement;
            DefaultNamespace = nsMgr.LookupNamespace(pathBuild.DefaultNsPrefix) ?? string.Empty;
            Id = ReadValue("Id") ?? ReadValue("id");
            Name = ReadValue("Name") ?? Id;
            BindingHints = itemElement.Elements(XName.Get(BindingFactory.BindingHintsElement, DefaultNamespace))
                .Elements(XName.Get(BindingFactory.BindingHintElement, DefaultNamespace))
                .ToList();
        }

        /// <summary>
        /// Gets the item's id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the item's name (its id when it has none).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the item's BindingHint elements.
        /// </summary>
        public IEnumerable<XElement> BindingHints { get; private set; }

        protected XElement ItemElement { get; private set; }

        protected string DefaultNamespace { get; private set; }

        /// <summary>
        /// The value of the item's attribute or child element of this name, or null.
        /// </summary>
        protected string ReadValue(string name)
        {
            var attribute = ItemElement.Attributes().FirstOrDefault(a => !a.IsNamespaceDeclaration && a.Name.LocalName == name);
            if (attribute != null)
            {
                return attribute.Value;
            }

            return ItemElement.Element(XName.Get(name, DefaultNamespace))?.Value.Trim();
        }

        /// <summary>
        /// The boolean value of the item's attribute or child element of this name; false when it has none.
        /// </summary>
        protected bool ReadBool(string name)
        {
            string value = ReadValue(name);
            return value != null && (value == "1" || value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase));
        }
    }
}
