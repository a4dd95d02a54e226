/*
 * Exposes read-only metadata for one config item. The public constructor looks the id up in the
 * binding factory and throws EapException when it is not a config item id. Every property then
 * reads from that binding item, and PossibleValues derives a value list from the item's value
 * type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelteRo.Binding;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Metadata
{
    public class ConfigItemMetadata
    {
        private const string True = "True";
        private const string False = "False";
        /// <summary>
        /// Only the public constructor sets this field; the private constructor leaves it null.
        /// </summary>
        private ItemConfigOz bindingItem;

        private ConfigItemMetadata()
        {
        }

        public ConfigItemMetadata(string configItemId)
        {
            // The lookup must both succeed and return a non-null item. Either failure throws, so
            // no instance built through this constructor lacks a binding item.
            if (!BindingFactory.Instance.GetConfigItem(configItemId, out this.bindingItem) || this.bindingItem == null)
            {
                throw new EapException(string.Format("ConfigItemId: {0} is not a ConfigItemId.  Looks like a PackageId.", configItemId));
            }
        }

        public string Id
        {
            get
            {
                return this.bindingItem.Id;
            }
        }

        public bool CausesReboot
        {
            get
            {
                return this.bindingItem.CausesReboot;
            }
        }

        public bool IsAccessItem
        {
            get
            {
                return this.bindingItem.IsAccessItem;
            }
        }

        public bool IsDependentItem
        {
            get
            {
                return this.bindingItem.IsDependentItem;
            }
        }

        public bool IsManagedByDss
        {
            get
            {
                return this.bindingItem.IsManagedByDss;
            }
        }

        public bool CausesSnmpV1V2ReadAccess
        {
            get
            {
                return this.bindingItem.CausesSnmpV1V2ReadAccess;
            }
        }

        /// <summary>
        /// The list is built anew on every read. Bool gives True and False, Enumeration gives the
        /// list the pipeline factory holds for PossibleValuesId, and every other value type gives
        /// an empty list.
        /// </summary>
        public ReadOnlyCollection<string> PossibleValues
        {
            get
            {
                ReadOnlyCollection<string> possibleValues = new ReadOnlyCollection<string>(new List<string>());
                switch (this.bindingItem.ValueType)
                {
                    case ValueTypeType.Bool:
                        possibleValues = new ReadOnlyCollection<string>(
                            new List<string>() { True, False });
                        break;
                    case ValueTypeType.Enumeration:
                        string possibleValuesId = this.bindingItem.PossibleValuesId;
                        // An enumeration with an empty PossibleValuesId returns a one-element list
                        // holding an error message, so callers see that text instead of an empty
                        // list.
                        if (possibleValuesId.Length > 0)
                        {
                            possibleValues = PipelineFactory.Instance.GetPossibleValuesFromParameter(possibleValuesId);
                        }
                        else
                        {
                            possibleValues = new ReadOnlyCollection<string>(
                                new List<string>() { "ERROR: BindingItems.xml PossibleValuesId missing for this enumeration." });
                        }

                        break;
                }

                return possibleValues;
            }
        }

        public ValueContentsType ValueContents
        {
            get
            {
                return this.bindingItem.ValueContents;
            }
        }

        public ValueTypeType ValueType
        {
            get
            {
                return this.bindingItem.ValueType;
            }
        }
    }
}
