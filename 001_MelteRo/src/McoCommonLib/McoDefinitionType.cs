using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <remarks/>
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public enum McoDefinitionType
    {
        /// <remarks/>
        simple,

        /// <remarks/>
        complex,
    }
}
