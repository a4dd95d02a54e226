using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// Where an MCO is found on the device ("type:ticket:id", or a path relative to its parent).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Identifier
    {
        [XmlAttribute]
        public bool relative { get; set; }

        [XmlIgnore]
        public bool relativeSpecified { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
