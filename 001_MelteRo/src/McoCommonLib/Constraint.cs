using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// A constraint of an MCO on another MCO or value.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Constraint
    {
        public string McoName { get; set; }

        public string McoValue { get; set; }

        [XmlAttribute]
        public ConstraintDependentOn dependentOn { get; set; }

        [XmlAttribute]
        public bool optional { get; set; }

        [XmlAttribute]
        public ConstraintValueSource valueSource { get; set; }
    }
}
