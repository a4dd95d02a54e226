/*
 * Enumerations for device support status, device kind, per-item bind outcome, management contract
 * level and type, and the shape and type of a configuration value.
 */
namespace MelteRo.Binding
{
    /// <summary>
    /// No values are assigned, so each enum defaults to its first member: an unset
    /// DeviceSupportStatus reads as InProcess and an unset ValueTypeType as None.
    /// </summary>
    public enum DeviceSupportStatus
    {
        InProcess,
        DeviceSupported,
        DeviceUnknown,
        DeviceFwNotSupported,
        DeviceFwUnknown,
        DeviceNotReachable
    }

    public enum DeviceType
    {
        Unknown,
        Printer,
        Scanner,
        DigitalSender,
        Network,
        Accessory
    }

    public enum ItemBindStatusType
    {
        ItemUnbound,
        ItemBindSucceeded,
        ItemBindFailedItemUnknown,
        ItemBindFailedXformTypeNotSupported,
        ItemBindFailedNotSupportedOnDevice,
        ItemBindSucceededItemExcludedOnDevice
    }

    public enum ManagementContractLevel
    {
        DI,
        DJA,
        DJS,
        DL,
        EN,
        FL,
        CDM,
        CCD
    }

    public enum ManagementContractType
    {
        PR,
        MF,
        SC
    }

    public enum ValueContentsType
    {
        None,
        Value,
        List,
        OrderedList,
        Dictionary
    }

    public enum ValueTypeType
    {
        None,
        Bool,
        Date,
        EmailAddress,
        Enumeration,
        Hex,
        Hexstring,
        Int,
        IPAddress,
        Password,
        Pin,
        Port,
        Server,
        String,
        Uri,
        X509Certificate,
        X509CertificateCer,
        X509CertificatePfx
    }
}
