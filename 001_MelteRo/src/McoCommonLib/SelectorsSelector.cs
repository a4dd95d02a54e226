using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// An MCO that selects the instance of a collection MCO.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class SelectorsSelector
    {
        [XmlAttribute]
        public string id { get; set; }
    }
}
