using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// One MCO definition: its child MCOs (complex type), metadata, attributes, device types and custom processors.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class McoDefinition
    {
        public McoDefinitionMcos Mcos { get; set; }

        public Metadata Metadata { get; set; }

        [XmlArrayItem("McoAttribute", IsNullable = false)]
        public McoAttribute[] McoAttributes { get; set; }

        [XmlArrayItem("Override", IsNullable = false)]
        public OverrideType[] Overrides { get; set; }

        [XmlArrayItem("DeviceType", IsNullable = false)]
        public DeviceType[] SupportedDeviceTypes { get; set; }

        public McoCustomProcessors CustomProcessors { get; set; }

        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public McoDefinitionType type { get; set; }

        [XmlAttribute]
        public bool clientAccessible { get; set; }
    }
}
