using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The metadata of an MCO definition.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Metadata
    {
        public Identifier Identifier { get; set; }

        public Category Category { get; set; }

        public Capability Capability { get; set; }

        [XmlArrayItem("Constraint", IsNullable = false)]
        public Constraint[] Constraints { get; set; }

        public MCVersion MCVersion { get; set; }

        [XmlArrayItem("Namespace", IsNullable = false)]
        public NamespacesNamespace[] Namespaces { get; set; }
    }
}
