using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// An XML namespace (prefix and name) used by the paths of an MCO.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class NamespacesNamespace
    {
        [XmlAttribute]
        public string prefix { get; set; }

        [XmlAttribute]
        public string name { get; set; }
    }
}
