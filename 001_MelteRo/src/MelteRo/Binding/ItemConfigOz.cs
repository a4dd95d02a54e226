using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using EapXmlRepository;

namespace MelteRo.Binding
{
    /// <summary>
    /// A ConfigurationItem of BindingItems.xml: the item's value type and contents, its possible values,
    /// its behaviour (reboot, access item, DSS management, SNMP v1/v2 read access), the items it depends on
    /// (ItemDependencies/ItemDependency) and its binding hints.
    /// </summary>
    public class ItemConfigOz : EapItem
    {
        public const string ItemDependenciesElement = "ItemDependencies";
        public const string ItemDependencyElement = "ItemDependency";

        public ItemConfigOz(XElement itemElement, XmlNamespaceManager nsMgr, XPathBuilder pathBuild)
            : base(itemElement, nsMgr, pathBuild)
        {
            ValueType = ReadEnum(nameof(ValueType), ValueTypeType.None);
            ValueContents = ReadEnum(nameof(ValueContents), ValueContentsType.None);
            PossibleValuesId = ReadValue(nameof(PossibleValuesId)) ?? string.Empty;
            IsAccessItem = ReadBool(nameof(IsAccessItem));
            CausesReboot = ReadBool(nameof(CausesReboot));
            CausesSnmpV1V2ReadAccess = ReadBool(nameof(CausesSnmpV1V2ReadAccess));
            IsManagedByDss = ReadBool(nameof(IsManagedByDss));
            ItemDependencies = itemElement.Elements(XName.Get(ItemDependenciesElement, DefaultNamespace))
                .Elements(XName.Get(ItemDependencyElement, DefaultNamespace))
                .Select(e => e.Value.Trim())
                .ToList();
        }

        public ValueTypeType ValueType { get; private set; }

        public ValueContentsType ValueContents { get; private set; }

        /// <summary>
        /// Gets the id of the XForm parameter that lists an enumeration's values (empty when there is none).
        /// </summary>
        public string PossibleValuesId { get; private set; }

        public bool IsAccessItem { get; private set; }

        /// <summary>
        /// Gets whether the item must be set after other items: true when it depends on any.
        /// </summary>
        public bool IsDependentItem
        {
            get { return ItemDependencies.Any(); }
        }

        /// <summary>
        /// Gets the ids of the items that must be set before this one.
        /// </summary>
        public IEnumerable<string> ItemDependencies { get; private set; }

        public bool CausesReboot { get; private set; }

        public bool CausesSnmpV1V2ReadAccess { get; private set; }

        public bool IsManagedByDss { get; private set; }

        private T ReadEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(ReadValue(name), true, out value) ? value : defaultValue;
        }
    }
}
