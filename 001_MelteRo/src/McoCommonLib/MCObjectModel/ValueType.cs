/*
 * Groups the plain int-backed enums of the MC object model: identifier kinds, device families,
 * per-MCO attributes, selection mode, simple or complex type, value source and value types.
 * Members are numbered from 0 in the order listed. Several of these enums match xsd-generated
 * enums in McoCommonLib but list their members in a different order. A numeric cast between such a
 * pair would map to the wrong names, so convert between them by name.
 */
namespace McoCommonLib.MCObjectModel
{
    public enum IdentifierType
    {
        WSXPath,
        LedmXPath,
        SnmpOId,
        EapId,
        CdmPath
    }

    /// <summary>
    /// Unknown is 0, so an unset MCFamily field or default(MCFamily) reads as Unknown.
    /// </summary>
    public enum MCFamily
    {
        Unknown,
        AllDevices,
        EnterpriseSfp,
        EnterpriseMfp,
        EnterpriseScanner,
        DistributedEnterpriseInkSfp,
        DistributedEnterpriseInkMfp,
        DistributedEnterpriseLaserSfp,
        DistributedEnterpriseLaserMfp,
        EnterpriseLegacyMfp,
        EnterpriseLegacySfp,
        DesignjetAtlasMfp,
        DesignjetAtlasSfp,
        DesignjetSiriusMfp,
        DesignjetSiriusSfp,
        FleetAwareMfp,
        FleetAwareSfp,
        ZebraMfp,
        ZebraSfp,
        Cdm,
        Ccd
    }

    /// <summary>
    /// The order differs from McoCommonLib.McoAttribute. PreserveOrder is 2 here but 0 there, and
    /// InsertingXml and SkipReplaceValueOnSet swap places.
    /// </summary>
    public enum McoAttribute
    {
        SetValueAllAtOnce,
        SetValueOneByOne,
        PreserveOrder,
        SkipSetVerification,
        UseHttpPostOnCreate,
        OverwriteDeviceTicket,
        UseHttpPostAlways,
        RemoveSelectorId,
        ReturnValueOnSet,
        SkipReplaceValueOnSet,
        InsertingXml,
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
        ReturnChildAsArray
    }

    /// <summary>
    /// The Obsolete attribute makes each use raise a compiler warning, and GET parameters are
    /// passed as string-keyed pairs instead.
    /// </summary>
    [System.Obsolete("GET parameters are now just key values pairs of string,object. Use string names of parameters directly")]
    public enum McoParams
    {
        ImportExportCategories,
        ImportExportClear,
        matchValue,
        username,
        authPassword,
        privacyPassword,
        authProtocol,
        privacyProtocol,
        matchSuffix,
        authenticationPassword,
        authenticationProtocol,
        userName,
        password,
        ReplacementBehavior
    }

    public enum McoSelectionMode
    {
        All,
        OnlyClientAccessible
    }

    public enum McoType
    {
        Simple,
        Complex
    }

    public enum ValueSource
    {
        Internal,
        External
    }

    /// <summary>
    /// Unlike CapabilityValueType, this enum inserts Unknown at 7 and reorders its members. For
    /// example, Integer is 1 here but 2 there. default(ValueType) is Double, not Unknown.
    /// </summary>
    public enum ValueType
    {
        Double,
        Integer,
        String,
        Enumeration,
        McoCollection,
        McoCollectionSet,
        McoSet,
        Unknown,
        Bool,
        Date,
        EmailAddress,
        Hex,
        Hexstring,
        IPAddress,
        Password,
        Pin,
        Port,
        Server,
        Uri,
        X509Certificate,
        X509CertificateCer,
        X509CertificatePfx
    }
}
