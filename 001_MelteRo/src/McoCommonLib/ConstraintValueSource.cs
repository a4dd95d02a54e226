using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace McoCommonLib
{
    #pragma warning disable 1591

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public enum ConstraintValueSource
    {
        /// <remarks/>
        @internal,

        /// <remarks/>
        external,
    }

    #pragma warning restore 1591
}
