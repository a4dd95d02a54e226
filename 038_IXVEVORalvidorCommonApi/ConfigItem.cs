using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A configuration item to read or write on a device. Parameters are named values that go with it;
    /// dependent items are the names of items whose results it relies on.
    /// </summary>
    public class ConfigItem
    {
        public string Name { get; set; }
        public DeviceItemOperation Operation { get; set; }
        public object Value { get; set; }
        public string ValueType { get; set; }
        /// <summary>The name of a ConfigItemType member.</summary>
        public string ConfigItemType { get; set; }
        public List<string> DependentConfigItems { get; set; }
        public bool PermitSnap { get; set; }

        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        /// <summary>
        /// Gets the parameters of the item.
        /// </summary>
        public Dictionary<string, string> Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Adds the given parameters; a name given again replaces the earlier value.
        /// </summary>
        public void AddParameters(Dictionary<string, string> parametersToAdd)
        {
            if (parametersToAdd == null)
            {
                return;
            }

            foreach (var parameter in parametersToAdd)
            {
                this.parameters[parameter.Key] = parameter.Value;
            }
        }

        /// <summary>
        /// Makes the item that remediates this one: a Set of the same name, value, value type, parameters and dependants.
        /// </summary>
        public ConfigItem ToRemediateConfigItem()
        {
            var item = new ConfigItem
            {
                Name = this.Name,
                Operation = DeviceItemOperation.Set,
                Value = this.Value,
                ValueType = this.ValueType,
                ConfigItemType = this.ConfigItemType,
                DependentConfigItems = this.DependentConfigItems == null ? null : new List<string>(this.DependentConfigItems)
            };
            item.AddParameters(this.parameters);
            return item;
        }

        /// <summary>
        /// Turns each value that arrived as a JSON array into a list of plain values. Collection items keep
        /// their JSON, which is read as it is later.
        /// </summary>
        public static void ConvertJArraysToListOfObjects(IEnumerable<ConfigItem> items)
        {
            foreach (var item in items ?? Enumerable.Empty<ConfigItem>())
            {
                var array = item?.Value as JArray;
                if (array != null && !item.IsCollection())
                {
                    item.Value = array.Select(t => t is JValue ? ((JValue)t).Value : t).ToList();
                }
            }
        }

        /// <summary>
        /// Turns each value, or element of a list value, that arrived as a JSON object into a dictionary.
        /// Collection items keep their JSON.
        /// </summary>
        public static void ConvertObjectsToDictionaries(IEnumerable<ConfigItem> items)
        {
            foreach (var item in items ?? Enumerable.Empty<ConfigItem>())
            {
                if (item == null || item.IsCollection())
                {
                    continue;
                }

                var list = item.Value as List<object>;
                if (item.Value is JObject)
                {
                    item.Value = ((JObject)item.Value).ToObject<Dictionary<string, object>>();
                }
                else if (list != null)
                {
                    item.Value = list.Select(v => v is JObject ? ((JObject)v).ToObject<Dictionary<string, object>>() : v).ToList();
                }
            }
        }

        private bool IsCollection()
        {
            return string.Equals(this.ConfigItemType, nameof(Proxy.ConfigItemType.Collection), StringComparison.OrdinalIgnoreCase);
        }
    }
}
