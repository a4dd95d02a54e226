using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace McoCommonLib
{
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(AnonymousType = true, Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public enum CapabilityValueType
    {
        /// <remarks/>
        Double,

        /// <remarks/>
        Enumeration,

        /// <remarks/>
        Integer,

        /// <remarks/>
        McoCollection,

        /// <remarks/>
        McoCollectionSet,

        /// <remarks/>
        McoSet,

        /// <remarks/>
        String,

        /// <remarks/>
        Bool,

        /// <remarks/>
        Date,

        /// <remarks/>
        EmailAddress,

        /// <remarks/>
        Hex,

        /// <remarks/>
        Hexstring,

        /// <remarks/>
        IPAddress,

        /// <remarks/>
        Password,

        /// <remarks/>
        Pin,

        /// <remarks/>
        Port,

        /// <remarks/>
        Server,

        /// <remarks/>
        Uri,

        /// <remarks/>
        X509Certificate,

        /// <remarks/>
        X509CertificateCer,

        /// <remarks/>
        X509CertificatePfx,
    }
}
