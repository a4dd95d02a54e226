/*
 * Builds the model metadata for an MCO from its parsed definition. The main constructor fills the
 * identifier, category and version, then calls three helpers that create and fill the capability
 * dictionary, the constraint collection and the namespace map. Capabilities are stored under fixed
 * string keys; values are enum names, strings, booleans or collections, and a key is added only
 * when the definition supplies that value. A second constructor builds metadata holding only a
 * ValueType capability.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CapabilityAccess = McoCommonLib.CapabilityAccess;
using CapabilityValueContentsType = McoCommonLib.CapabilityValueContentsType;
using CapabilityValueType = McoCommonLib.CapabilityValueType;
using McoIdentifier = McoCommonLib.MCObjectModel.McoIdentifier;
using Value = McoCommonLib.Value;
using ValueType = McoCommonLib.MCObjectModel.ValueType;

namespace McoCommonLib.MCObjectModel
{
    public class McoMetadata
    {
        public McoIdentifier Identifier { get; internal set; }

        public string Category { get; internal set; }

        public MCVersion MCVersion { get; private set; }

        public IDictionary<string, object> Capabilities { get; private set; }

        public ICollection<McoConstraint> Constraints { get; private set; }

        public IDictionary<string, string> Namespaces { get; private set; }

        /// <summary>
        /// Category must be non-null, since its Value is read directly. AddCapabilities must run
        /// before any other capability helper, because it is the call that creates the dictionary.
        /// </summary>
        public McoMetadata(Metadata mcDefMetadata)
        {
            if (mcDefMetadata == null)
            {
                throw new ArgumentNullException("mcDefMetadata");
            }

            this.Identifier = new McoIdentifier(mcDefMetadata.Identifier);
            this.Category = mcDefMetadata.Category.Value;
            this.MCVersion = new MCVersion(mcDefMetadata.MCVersion);
            this.AddCapabilities(mcDefMetadata.Capability);
            this.AddConstraints(mcDefMetadata.Constraints);
            this.AddNamespaces(mcDefMetadata.Namespaces);
        }

        /// <summary>
        /// Identifier, Category, MCVersion, Constraints and Namespaces all stay null here. The
        /// value type is carried over by enum name, so Enum.Parse throws if the model ValueType has
        /// no member with the same name.
        /// </summary>
        public McoMetadata(CapabilityValueType valueType)
        {
            this.Capabilities = new Dictionary<string, object>
            {
                {
                    "ValueType",
                    Enum.Parse(typeof (ValueType), valueType.ToString())
                }
            };
        }

        private void AddCapabilities(Capability mcDefCapabilities)
        {
            // Access is always added, as its enum name; this becomes null when the value is not a
            // defined CapabilityAccess member.
            this.Capabilities = new Dictionary<string, object>
            {
                {
                    "Access",
                    Enum.GetName(typeof (CapabilityAccess), mcDefCapabilities.Access)
                }
            };

            // Enum.GetName returns null for a value that is not a defined member, and in that case
            // no ValueType entry is added. When a name is found, it is parsed into the model's
            // ValueType enum.
            var mcDefValueType = Enum.GetName(typeof (CapabilityValueType), mcDefCapabilities.ValueType);

            if (mcDefValueType != null)
            {
                object valueType = Enum.Parse(typeof (ValueType), mcDefValueType);
                this.Capabilities.Add("ValueType", valueType);
            }

            // ValueContentsType is added only when the Specified flag marks it as present in the
            // definition.
            if (mcDefCapabilities.ValueContentsTypeSpecified)
            {
                var valueContentsType =
                    Enum.GetName(typeof (CapabilityValueContentsType), mcDefCapabilities.ValueContentsType);
                this.Capabilities.Add("ValueContentsType", valueContentsType);
            }
            // Each helper below uses Dictionary.Add, which throws on a duplicate key. The keys
            // differ from one another, so each is added at most once.
            this.AddCapabilitiesPossibleValues(mcDefCapabilities.PossibleValues);
            this.AddCapabilitiesString("DeviceValueType", mcDefCapabilities.DeviceValueType);
            this.AddCapabilitiesString("MinValue", mcDefCapabilities.MinValue);
            this.AddCapabilitiesString("MaxValue", mcDefCapabilities.MaxValue);
            this.AddCapabilitiesString("MinLength", mcDefCapabilities.MinLength);
            this.AddCapabilitiesString("MaxLength", mcDefCapabilities.MaxLength);
            this.AddCapabilitiesString("SetDelay", mcDefCapabilities.SetDelay);
            this.AddCapabilitiesString("CollectionSize", mcDefCapabilities.CollectionSize);
            this.AddCapabilitiesString("EvaluateRegularExpression", mcDefCapabilities.EvaluateRegularExpression);
            this.AddCapabilitiesString("CapabilityConstraintValue", mcDefCapabilities.CapabilityConstraintValue);
            // The boolean is stored only when the definition marks it as specified, so a missing
            // entry differs from a false one.
            this.AddCapabilitiesBool("IsSecuredValue", mcDefCapabilities.IsSecuredValueSpecified, mcDefCapabilities.IsSecuredValue);
            this.AddCapabilitiesBool("IsSnapAllowed", mcDefCapabilities.IsSnapAllowed, mcDefCapabilities.IsSnapAllowed);
            this.AddCapabilitiesSelectors(mcDefCapabilities.Selectors);
        }

        /// <summary>
        /// A null or empty array adds no PossibleValues entry at all.
        /// </summary>
        private void AddCapabilitiesPossibleValues(Value[] possibleValues)
        {
            if (possibleValues != null && possibleValues.Any())
            {
                ICollection<PossibleValue>  values = new Collection<PossibleValue>();
                foreach (var possibleValue in possibleValues)
                {
                    // With no device value, the three-argument constructor makes DeviceValue equal
                    // to Value1, so device and MCO values then match.
                    values.Add(possibleValue.DeviceValue != null 
                        ? new PossibleValue(possibleValue.Value1, possibleValue.DeviceValue, possibleValue.SnapValue,possibleValue.SnapDefault)
                        : new PossibleValue(possibleValue.Value1, possibleValue.SnapValue, possibleValue.SnapDefault));
                }
                // AddCapability replaces any existing entry rather than throwing.
                this.AddCapability("PossibleValues",  values);
            }
        }

        /// <summary>
        /// Produces a list of selector ids under the key SelectorMcos.
        /// </summary>
        private void AddCapabilitiesSelectors(SelectorsSelector[] selectors)
        {
            if (selectors != null && selectors.Any())
            {
                ICollection<string> values = new Collection<string>();
                // Selectors whose id is null, empty or whitespace are skipped. If every id is
                // skipped, an empty collection is still stored.
                foreach (var selector in from selector in selectors where !string.IsNullOrWhiteSpace(selector.id) select selector)
                {
                    values.Add(selector.id);
                }
                this.AddCapability("SelectorMcos", values);
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only strings count as absent, so they are not stored.
        /// </summary>
        private void AddCapabilitiesString(string capabilityName, string capabilityValue)
        {
            if (!string.IsNullOrWhiteSpace(capabilityValue))
            {
                this.Capabilities.Add(capabilityName, capabilityValue);
            }
        }

        private void AddCapabilitiesBool(string capabilityName,bool specified, bool capabilityValue)
        {
            if (specified)
                this.Capabilities.Add(capabilityName, capabilityValue);
        }


        /// <summary>
        /// Removes the key first so the later Add cannot throw, which means the last value written
        /// for a key wins.
        /// </summary>
        private void AddCapability(string key, object value)
        {
            if (this.Capabilities.ContainsKey(key))
            {
                this.Capabilities.Remove(key);
            }
            this.Capabilities.Add(key, value);
        }

        /// <summary>
        /// Constraints is always non-null; it is empty when the definition has none.
        /// </summary>
        private void AddConstraints(IReadOnlyCollection<Constraint> constraints)
        {
            this.Constraints = new Collection<McoConstraint>();
            if (constraints != null && constraints.Count > 0)
            {
                foreach (var constraint in constraints)
                {
                    this.Constraints.Add(new McoConstraint(constraint));
                }
            }
        }

        /// <summary>
        /// Namespaces is always non-null, even when it is returned early because there are no
        /// namespaces.
        /// </summary>
        private void AddNamespaces(NamespacesNamespace[] namespaces)
        {
            this.Namespaces = new Dictionary<string, string>();
            if (namespaces == null || !namespaces.Any())
            {
                return;
            }
            // Where is evaluated lazily while the loop adds entries, so a repeated prefix is
            // skipped and its first occurrence wins. For prefixes a, a, b, the first a and the b
            // are kept.
            foreach (
                var @namespace in
                    namespaces.Where(@namespace => !this.Namespaces.ContainsKey(@namespace.prefix)))
            {
                this.Namespaces.Add(@namespace.prefix, @namespace.name);
            }
        }
    }
}
