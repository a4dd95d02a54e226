using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The category of an MCO.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Category
    {
        [XmlAttribute]
        public bool relative { get; set; }

        [XmlIgnore]
        public bool relativeSpecified { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
