using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// The range of management contract versions an MCO is defined for.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class MCVersion
    {
        [XmlAttribute]
        public string Start { get; set; }

        [XmlAttribute]
        public string End { get; set; }
    }
}
