using System;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <summary>
    /// A child MCO that refers to a top-level definition by id, with its own identifier and category.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public class McoReference
    {
        public Identifier Identifier { get; set; }

        public Category Category { get; set; }

        [XmlAttribute]
        public string @ref { get; set; }
    }
}
