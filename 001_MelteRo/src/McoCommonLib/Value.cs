using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// A possible value of an MCO, with the value the device uses for it and its snap value.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class Value
    {
        [XmlAttribute]
        public string DeviceValue { get; set; }

        [XmlAttribute]
        public string SnapValue { get; set; }

        [XmlAttribute]
        public bool SnapDefault { get; set; }

        [XmlText]
        public string Value1 { get; set; }
    }
}
