using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoCommonLib.MCObjectModel
{
    /// <summary>
    /// Discovered from schema McoDefinition.xsd and converted as friendly named class
    /// </summary>
    public class Mco
    {
        #region Properties

        /// <summary>
        /// Gets the name of MCO
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Gets or sets the type of MCO
        /// </summary>
        public McoType Type { get; set; }
        /// <summary>
        /// Gets or sets the value of MCO
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// Gets or sets a flag indicating whether MCO supports snapshot
        /// </summary>
        public bool PermitSnap { get; set; }
        /// <summary>
        /// Indicated if an MCO has write access
        /// </summary>
        public bool HasWriteAccess
        {
            get
            {
                var hasWriteAccess = true;
                // With no Metadata the comparison is against null, which never matches, so write
                // access defaults to true. The match is ordinal and therefore case-sensitive.
                if (string.CompareOrdinal(this.Metadata?.Capabilities["Access"].ToString(), "ReadOnly") == 0)
                {
                    hasWriteAccess = false;
                }
                return hasWriteAccess;
            }
        }
        /// <summary>
        /// Indicated if an MCO has read access
        /// </summary>
        public bool HasReadAccess
        {
            get
            {
                var hasReadAccess = true;
                // Same rule as write access: only an exact "WriteOnly" turns read access off, and
                // missing Metadata leaves it on.
                if (string.CompareOrdinal(this.Metadata?.Capabilities["Access"].ToString(), "WriteOnly") == 0)
                {
                    hasReadAccess = false;
                }
                return hasReadAccess;
            }
        }
        /// <summary>
        /// Gets or sets the metadata of MCO
        /// </summary>
        public McoMetadata Metadata { get; set; }
        /// <summary>
        /// Gets or sets a flag indicating whether MCO is accessible by client
        /// </summary>
        public bool ClientAccessibility { get; set; }
        /// <summary>
        /// Gets or sets the custom processors of MCO
        /// </summary>
        public McoCustomProcessors CustomProcessors { get; set; }
        /// <summary>
        /// Gets or sets the attributes of MCO
        /// </summary>
        public IEnumerable<McoAttribute> McoAttributes { get; set; }
        /// <summary>
        /// Gets or sets the supported device types of MCO
        /// </summary>
        public IEnumerable<DeviceType> SupportedDeviceTypes { get; set; }
        /// <summary>
        /// Gets or sets the overriden info by device class of MCO
        /// </summary>
        public IEnumerable<OverrideType> McoDefinitionOverrides { get; set; }

        /// <summary>
        /// Holds request parameters keyed by name, filled only through AddParameter.
        /// </summary>
        private readonly Dictionary<string, object> parmsDictionary = new Dictionary<string, object>();
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Mco"/> class.
        /// </summary>
        /// <param name="name">The name of the MCO.</param>
        /// <param name="value">The value of the MCO. This is set to null by default.</param>
        /// <param name="type">The type of the MCO. This is set to simple by default.</param>
        public Mco(string name, object value = null, McoType type = McoType.Simple)
        {
            // Name is set only in constructors; equality and hashing depend on it staying fixed.
            this.Name = name;
            this.Value = value;
            this.Type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mco"/> class.
        /// </summary>
        /// <param name="mco">A mco object in which create a new mco.</param>
        public Mco(Mco mco)
            : this(mco.Name, mco.Value, mco.Type)
        {
            // This copies the reference, not the entries, so the copy and the source share one
            // parameter dictionary and a parameter added through either is seen by both. Only
            // Name, Value, Type and the parameters carry over; Metadata, attributes and the rest
            // stay unset on the copy.
            this.parmsDictionary = mco.parmsDictionary;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mco"/> class.
        /// </summary>
        /// <param name="mcDefinition">The MCO definition from the schema file.</param>
        /// <param name="mcDefinitions">The list of Mco definitions from the schema file.</param>
        public Mco(McoDefinition mcDefinition, McoDefinitions mcDefinitions)
        {
            if (mcDefinition == null)
            {
                throw new ArgumentNullException("mcDefinition");
            }

            this.Name = mcDefinition.id;

            // Any other definition type leaves Type at its default value and Value null.
            switch (mcDefinition.type)
            {
                case McoDefinitionType.simple:
                    this.Type = McoType.Simple;
                    break;
                case McoDefinitionType.complex:
                    this.Type = McoType.Complex;
                    // Children are built recursively, each through the same constructor, so nested
                    // complex children get their own child lists.
                    this.Value = PopulateChildMcoCollection(mcDefinition, mcDefinitions);
                    break;
                default:
                    break;
            }

            this.ClientAccessibility = mcDefinition.clientAccessible;
            this.Metadata = new McoMetadata(mcDefinition.Metadata);
            // CustomProcessors stays null when the schema gives none, so readers must check for
            // null.
            this.CustomProcessors = mcDefinition.CustomProcessors == null ? null : new McoCustomProcessors(mcDefinition.CustomProcessors);

            #region McoAttribute Processing
            // Each schema attribute is mapped by name to the model enum. A schema value not listed
            // here is dropped without error, and duplicates are kept. The list is empty, never
            // null, when the schema has none.
            var attributes = new List<McoAttribute>();
            if (mcDefinition.McoAttributes != null)
            {
                foreach (var attribute in mcDefinition.McoAttributes)
                {
                    if (attribute == McoCommonLib.McoAttribute.PreserveOrder)
                    {
                        attributes.Add(McoAttribute.PreserveOrder);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SetValueAllAtOnce)
                    {
                        attributes.Add(McoAttribute.SetValueAllAtOnce);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SetValueOneByOne)
                    {
                        attributes.Add(McoAttribute.SetValueOneByOne);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SkipSetVerification)
                    {
                        attributes.Add(McoAttribute.SkipSetVerification);
                    }                    
                    else if (attribute == McoCommonLib.McoAttribute.UseHttpPostOnCreate)
                    {
                        attributes.Add(McoAttribute.UseHttpPostOnCreate);
                    }                    
                    else if (attribute == McoCommonLib.McoAttribute.OverwriteDeviceTicket)
                    {
                        attributes.Add(McoAttribute.OverwriteDeviceTicket);
                    }                    
                    else if (attribute == McoCommonLib.McoAttribute.UseHttpPostAlways)
                    {
                        attributes.Add(McoAttribute.UseHttpPostAlways);
                    }                    
                    else if (attribute == McoCommonLib.McoAttribute.RemoveSelectorId)
                    {
                        attributes.Add(McoAttribute.RemoveSelectorId);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ReturnValueOnSet)
                    {
                        attributes.Add(McoAttribute.ReturnValueOnSet);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SkipReplaceValueOnSet)
                    {
                        attributes.Add(McoAttribute.SkipReplaceValueOnSet);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.InsertingXml)
                    {
                        attributes.Add(McoAttribute.InsertingXml);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SnapEnforced)
                    {
                        attributes.Add(McoAttribute.SnapEnforced);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.CdmNamespaceCheckSkip)
                    {
                        attributes.Add(McoAttribute.CdmNamespaceCheckSkip);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.RemoveEmptyNode)
                    {
                        attributes.Add(McoAttribute.RemoveEmptyNode);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.UseHttpPut)
                    {
                        attributes.Add(McoAttribute.UseHttpPut);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ExactPossibleValueCheck)
                    {
                        attributes.Add(McoAttribute.ExactPossibleValueCheck);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.UseExactJsonValueToSet)
                    {
                        attributes.Add(McoAttribute.UseExactJsonValueToSet);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ExtractJsonTokens)
                    {
                        attributes.Add(McoAttribute.ExtractJsonTokens);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SkipCaseSensitiveCheck)
                    {
                        attributes.Add(McoAttribute.SkipCaseSensitiveCheck);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.UseConsecutiveGet)
                    {
                        attributes.Add(McoAttribute.UseConsecutiveGet);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ReturnNullAsEmpty)
                    {
                        attributes.Add(McoAttribute.ReturnNullAsEmpty);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ReplacePayloadAtExactOrder)
                    {
                        attributes.Add(McoAttribute.ReplacePayloadAtExactOrder);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.SkipGetOperation)
                    {
                        attributes.Add(McoAttribute.SkipGetOperation);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.ReturnChildAsArray)
                    {
                        attributes.Add(McoAttribute.ReturnChildAsArray);
                    }
                    else if (attribute == McoCommonLib.McoAttribute.RemoveNameSpace)
                    {
                        attributes.Add(McoAttribute.RemoveNameSpace);
                    }
                }
            }
            this.McoAttributes = attributes;
            #endregion McoAttribute Processing

            #region SupportedDeviceType Processing
            // Always set to a list, empty when the schema lists no device types.
            var deviceTypes = new List<DeviceType>();
            if (mcDefinition.SupportedDeviceTypes != null)
            {
                foreach (var deviceType in mcDefinition.SupportedDeviceTypes)
                {
                    deviceTypes.Add(deviceType);
                }
            }
            this.SupportedDeviceTypes = deviceTypes;
            #endregion SupportedDeviceType Processing

            #region McoDefinitionOverride Processing
            // Always set to a list, empty when the schema has no overrides.
            var overrides = new List<OverrideType>();
            if (mcDefinition.Overrides != null)
            {
                foreach (OverrideType devOverride in mcDefinition.Overrides)
                {
                    overrides.Add(devOverride);
                }
            }
            this.McoDefinitionOverrides = overrides;
            #endregion McoDefinitionOverride Processing
        }
        #endregion Constructor

        /// <summary>
        /// A private helper method used in the constructor to convert a complex MCO to a list of Mcos.
        /// </summary>
        /// <param name="mcDefinition">The MCO definition being used to create an Mco object.</param>
        /// <param name="mcDefinitions">The list of all defined MCO in the schema file.</param>
        /// <returns>The newly created list of child Mco objects.</returns>
        private static object PopulateChildMcoCollection(McoDefinition mcDefinition, McoDefinitions mcDefinitions)
        {
            // Value of a complex MCO is this List<Mco>, returned as object. It is empty rather
            // than null when the definition has no children.
            var complexList = new List<Mco>() as IList;// object to return

            if (mcDefinition.Mcos != null)
            {
                if (mcDefinition.Mcos.McoDefinition != null && mcDefinition.Mcos.McoDefinition.Any())
                {
                    // Inline child definitions are added before referenced ones, and each group
                    // keeps its schema order.
                    foreach (var childDefinition in mcDefinition.Mcos.McoDefinition)
                    {
                        var child = new Mco(childDefinition, mcDefinitions);
                        complexList.Add(child);
                    }
                }

                if (mcDefinition.Mcos.McoReference != null && mcDefinition.Mcos.McoReference.Any())
                {
                    foreach (var mcReference in mcDefinition.Mcos.McoReference)
                    {
                        // Single throws InvalidOperationException when no definition, or more than
                        // one, has the referenced id, so every reference must resolve to exactly
                        // one top-level definition.
                        var matchDef = mcDefinitions.McoDefinition.Single(m => m.id == mcReference.@ref);
                        if (matchDef != null)
                        {
                            // Each reference builds a fresh Mco with its own McoMetadata, so the
                            // Identifier and Category overrides below change only this child and
                            // not other uses of the same definition.
                            var child = new Mco(matchDef, mcDefinitions);
                            // A null or empty identifier value keeps the one from the referenced
                            // definition.
                            if (!string.IsNullOrEmpty(mcReference.Identifier.Value))
                            {
                                child.Metadata.Identifier = new McoIdentifier(mcReference.Identifier);
                            }
                            if (!string.IsNullOrEmpty(mcReference.Category.Value))
                            {
                                child.Metadata.Category = mcReference.Category.Value;
                            }
                            complexList.Add(child);
                        }
                    }
                }
            }

            return complexList;
        }

        /// <summary>
        /// Adds a parameter to the list of request parameters for this MCO
        /// </summary>
        /// <param name="name">The name of the query string parameter.</param>
        /// <param name="value">The corresponding value of the query parameter.</param>
        [Obsolete("GET parameters are now just key values pairs of string,object. Use AddParameter(string name, object value) instead.")]
        public void AddParameter(McoParams name, object value)
        {
            // The key is the enum member's name, so this shares keys with the string overload. An
            // existing key is left unchanged: the first value added wins.
            if (this.parmsDictionary.ContainsKey(name.ToString()))
            {
                return;
            }

            this.parmsDictionary.Add(name.ToString(), value);
        }

        /// <summary>
        /// Adds a parameter to the list of request parameters for this MCO
        /// </summary>
        /// <param name="name">The name of the query string parameter.</param>
        /// <param name="value">The corresponding value of the query parameter.</param>
        public void AddParameter(string name, object value)
        {
            // Adding an existing name does nothing, so a value cannot be replaced through this
            // method. Keys use the default comparer and are case-sensitive; a null name makes
            // Dictionary throw ArgumentNullException.
            if (this.parmsDictionary.ContainsKey(name))
            {
                return;
            }

            this.parmsDictionary.Add(name, value);
        }

        /// <summary>
        /// Returns a read-only dictionary for query parameters.
        /// </summary>
        public ReadOnlyDictionary<string, object> ParametersDictionary
        {
            get
            {
                // The read-only view wraps the live dictionary without copying it, so later
                // AddParameter calls show through a view already handed out.
                return new ReadOnlyDictionary<string, object>(this.parmsDictionary);
            }
        }

        /// <summary>
        /// Returns a read-only dictionary for query parameters.
        /// </summary>
        [Obsolete("GET parameters are now just key values pairs of string,object. Use ParameterDictionary instead.")]
        public Dictionary<McoParams, object> Parameters
        {
            get
            {
                // Built anew on each call, so changes to the returned dictionary do not reach this
                // MCO.
                var parameters = new Dictionary<McoParams, object>();
                foreach (KeyValuePair<string, object> pair in this.parmsDictionary)
                {
                    McoParams mcoParam;
                    // Parsing ignores case, so keys differing only in case map to the same
                    // McoParams and the later one wins. A key that is not an McoParams name makes
                    // the getter throw.
                    if (!Enum.TryParse(pair.Key, true, out mcoParam))
                    {
                        throw new ArgumentException("Mco.Parameters key " + pair.Key + " is not an McoParam.");
                    }
                    parameters[mcoParam] = pair.Value;
                }
                return parameters;
            }
        }

        /// <summary>
        /// Equality operator that checks the value of name parameter for equality
        /// </summary>
        /// <param name="mco">first mco object</param>
        /// <param name="otherMco">second mco object</param>
        /// <returns>true if this.Name equals mco.Name</returns>
        public static bool operator ==(Mco mco, Mco otherMco)
        {
            // Handle null comparisons
            if (ReferenceEquals(mco, otherMco))
            {
                return true;
            }

            if (ReferenceEquals(mco, null) || ReferenceEquals(otherMco, null))
            {
                return false;
            }

            // Identity is by Name alone, compared ordinally; Value, Type and Metadata are ignored,
            // so two MCOs with the same name but different values are equal.
            return mco.Name == otherMco.Name;
        }

        /// <summary>
        /// InEquality operator
        /// </summary>
        /// <param name="mco">first mco object</param>
        /// <param name="otherMco">second mco object</param>
        /// <returns>true if this.Name not equals mco.Name</returns>
        public static bool operator !=(Mco mco, Mco otherMco)
        {
            return !(mco == otherMco);
        }

        /// <summary>
        /// override method
        /// </summary>
        /// <param name="obj">compared object</param>
        /// <returns>true if equals</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The null check below goes through the overloaded == operator, which handles null
            // without touching Name.
            Mco otherMco = obj as Mco;

            if (otherMco == null)
            {
                return false;
            }

            // Kept in step with the == operator so Equals and == agree.
            return this.Name == otherMco.Name;
        }

        /// <summary>
        /// Hash model used to optimize perf in hash tables. 
        /// </summary>
        /// <returns>entity hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 2111;
                // The hash uses only Name, matching Equals, and Name has no setter, so the hash
                // stays stable while the object sits in a hash table. For example, 2111 * 691 =
                // 1458701, to which the Name hash is added, wrapping on overflow. Name must not be
                // null here.
                hash = hash * 691 + this.Name.GetHashCode();
                return hash;
            }
        }
    }
}
