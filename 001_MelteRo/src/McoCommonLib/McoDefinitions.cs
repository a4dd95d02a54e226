using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The root of an MCO definitions file (McoDefinition.xsd): the MCO definitions of a device family.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01", IsNullable = false)]
    public class McoDefinitions
    {
        [XmlElement("McoDefinition")]
        public McoDefinition[] McoDefinition { get; set; }
    }
}
