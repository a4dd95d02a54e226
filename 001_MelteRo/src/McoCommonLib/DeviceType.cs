using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace McoCommonLib
{
    /// <remarks/>
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public enum DeviceType
    {
        /// <remarks/>
        MFP,

        /// <remarks/>
        SFP,

        /// <remarks/>
        Scanner,
    }
}
