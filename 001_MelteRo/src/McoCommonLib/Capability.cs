using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// What an MCO allows: access, value type, limits, possible values and selectors.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Capability
    {
        public CapabilityAccess Access { get; set; }

        public CapabilityValueType ValueType { get; set; }

        public string DeviceValueType { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public string MinLength { get; set; }

        public string MaxLength { get; set; }

        [XmlArrayItem("Value", IsNullable = false)]
        public Value[] PossibleValues { get; set; }

        [XmlArrayItem("Selector", IsNullable = false)]
        public SelectorsSelector[] Selectors { get; set; }

        public string SetDelay { get; set; }

        public bool IsSnapAllowed { get; set; }

        public bool IsSecuredValue { get; set; }

        [XmlIgnore]
        public bool IsSecuredValueSpecified { get; set; }

        public string CollectionSize { get; set; }

        public CapabilityValueContentsType ValueContentsType { get; set; }

        [XmlIgnore]
        public bool ValueContentsTypeSpecified { get; set; }

        public string EvaluateRegularExpression { get; set; }

        public string CapabilityConstraintValue { get; set; }
    }
}
