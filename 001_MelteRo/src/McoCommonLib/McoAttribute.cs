using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace McoCommonLib
{
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/con/fct/management/configuration/2014/07/01")]
    public enum McoAttribute
    {
        PreserveOrder,

        SetValueAllAtOnce,

        SetValueOneByOne,

        SkipSetVerification,

        UseHttpPostOnCreate,

        OverwriteDeviceTicket,

        UseHttpPostAlways,

        RemoveSelectorId,

        ReturnValueOnSet,

        InsertingXml,

        SkipReplaceValueOnSet,

        SnapEnforced,

        RemoveNameSpace,

        CdmNamespaceCheckSkip,

        RemoveEmptyNode,

        UseHttpPut,

        ExactPossibleValueCheck,

        UseExactJsonValueToSet,

        ExtractJsonTokens,

        SkipCaseSensitiveCheck,

        UseConsecutiveGet,

        ReturnNullAsEmpty,

        ReplacePayloadAtExactOrder,

        SkipGetOperation,

        ReturnChildAsArray,
    }


}
