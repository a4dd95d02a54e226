namespace McoTranslation.CustomProcessors.ReturnValueForItemNotSupported
{
    using global::McoCommonLib;
    using global::McoCommonLib.MCObjectModel;
    using MCVersion = global::McoCommonLib.MCVersion;

    /// <summary>
    /// This class Get the Metadata 
    /// </summary>
    public class ReturnMetadata
    {
        /// <summary>
        /// Gets the meta data for double.
        /// </summary>
        /// <param name="submco">The submco.</param>
        /// <returns>Metadata for Double </returns>
        public static McoMetadata GetMetaDataForDouble(Mco submco)
        {
            // Replaces any metadata already on submco and returns the same instance, so the caller
            // and the object share one value. A null submco throws NullReferenceException.
            submco.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier { relative = true, relativeSpecified = true, Value = "NoIdentifier" },
                Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceCounters" },
                MCVersion = new MCVersion { Start = "0.0" },
                Capability = new Capability { Access = CapabilityAccess.ReadOnly, ValueType = CapabilityValueType.Double }
            });
            // Returning the assigned value lets callers chain the result without reading
            // submco.Metadata again.
            return submco.Metadata;
        }

        /// <summary>
        /// Gets the meta data for string.
        /// </summary>
        /// <param name="submco">The submco.</param>
        /// <returns>Metadata for String </returns>
        public static McoMetadata GetMetaDataForString(Mco submco)
        {
            // Same fixed template as the double variant. Only ValueType differs, so edits to the
            // identifier, category or access must be made in every method to keep them consistent.
            submco.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier { relative = true, relativeSpecified = true, Value = "NoIdentifier" },
                Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceCounters" },
                MCVersion = new MCVersion { Start = "0.0" },
                Capability = new Capability { Access = CapabilityAccess.ReadOnly, ValueType = CapabilityValueType.String }
            });
            return submco.Metadata;
        }

        /// <summary>
        /// Gets the meta data for integer.
        /// </summary>
        /// <param name="submco">The submco.</param>
        /// <returns>Metadata for Integer </returns>
        public static McoMetadata GetMetaDataForInteger(Mco submco)
        {
            // Integer counters share the "General.DeviceCounters" category and read-only access
            // with the other scalar types.
            submco.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier { relative = true, relativeSpecified = true, Value = "NoIdentifier" },
                Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceCounters" },
                MCVersion = new MCVersion { Start = "0.0" },
                Capability = new Capability { Access = CapabilityAccess.ReadOnly, ValueType = CapabilityValueType.Integer }
            });
            return submco.Metadata;
        }

        /// <summary>
        /// Gets the meta data for MCO set.
        /// </summary>
        /// <param name="submco">The submco.</param>
        /// <returns>Metadata for MCOSet</returns>
        public static McoMetadata GetMetaDataForMcoSet(Mco submco)
        {
            // Set types start at MCVersion "1.0", while the scalar methods use "0.0". Keep this
            // split when adding a new type.
            submco.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier { relative = true, relativeSpecified = true, Value = "NoIdentifier" },
                Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceCounters" },
                MCVersion = new MCVersion { Start = "1.0" },
                Capability = new Capability { Access = CapabilityAccess.ReadOnly, ValueType = CapabilityValueType.McoSet }
            });
            return submco.Metadata;
        }

        /// <summary>
        /// Gets the meta data for MCO collection set.
        /// </summary>
        /// <param name="submco">The submco.</param>
        /// <returns>
        /// Metadata for McoCollectionSet
        /// </returns>
        public static McoMetadata GetMetaDataForMcoCollectionSet(Mco submco)
        {
            // The collection set uses the same "NoIdentifier" placeholder and relative flags, so
            // it cannot be told apart from the others by identifier, only by ValueType.
            submco.Metadata = new McoMetadata(new Metadata()
            {
                Identifier = new Identifier { relative = true, relativeSpecified = true, Value = "NoIdentifier" },
                Category = new Category { relative = true, relativeSpecified = true, Value = "General.DeviceCounters" },
                MCVersion = new MCVersion {  Start = "1.0" },
                Capability = new Capability { Access = CapabilityAccess.ReadOnly, ValueType = CapabilityValueType.McoCollectionSet }
            });
            return submco.Metadata;
        }
    }
}
