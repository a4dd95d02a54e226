using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The child MCOs of a complex MCO definition: defined in place or referring to a top-level definition.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class McoDefinitionMcos
    {
        [XmlElement("McoDefinition")]
        public McoDefinition[] McoDefinition { get; set; }

        [XmlElement("McoReference")]
        public McoReference[] McoReference { get; set; }
    }
}
