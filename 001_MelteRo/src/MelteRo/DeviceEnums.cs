/*
 * Enumerations for authentication reasons, config item kinds, credential check outcomes, request
 * progress, device result codes and reasons, list enabling, ping outcome, operation type and
 * resolved instance fields.
 */
namespace MelteRo
{
    /// <summary>
    /// No member has an explicit value, so numbers follow declaration order and the first member is
    /// the default; inserting a member mid-list shifts every later value, which matters wherever
    /// values are cast or stored as numbers.
    /// </summary>
    internal enum AuthenticationReason
    {
        None,
        HostSnmpV3FipsComplianceFailure
    }

    public enum ConfigItemType
    {
        EapItem,
        McoItem
    }

    public enum CredentialAuthenticationResponse
    {
        None,
        Success,
        Failed,
        Inconclusive,
        TimedOut,
        Disabled
    }

    public enum DeviceRequestStatus
    {
        Incomplete,
        Complete
    }

    /// <summary>
    /// The default of this enum is Canceled (0), so a result code never assigned reads as Canceled
    /// rather than as an unknown state.
    /// </summary>
    public enum DeviceResultCode
    {
        Canceled,
        DeviceNotReachable,
        DeviceNotSame,
        DeviceNotSupported,
        DeviceSupported,
        InProcess,
        ProxyError,
        SnmpReadAuthenticationFailure,
        SnmpV3AuthenticationFailure,
        UnknownException,
        UnrecognizableDevice,
        NameResolutionFailure,
        InvalidSerialNumber,
        HostSnmpV3FipsComplianceFailure,
        OAuthAuthenticationFailure
    }

    /// <summary>
    /// Members are grouped by the component that reports them, shown by the prefix: CloudConnector,
    /// ConnectorWebHandler, SnmpHandler and XmppProxy.
    /// </summary>
    public enum DeviceResultReason
    {
        None,
        PingFailed,
        SupportedModelFw,
        SnmpV3NonFipsAlgorithm,
        UnsupportedDeviceModel,
        UnsupportedNetworkModel,
        UnsupportedDeviceFw,
        UnsupportedNetworkFw,
        UnknownDeviceFw,
        UnknownNetworkFw,
        CloudConnectorBadRequestFormat,
        CloudConnectorInternalError,
        CloudConnectorInvalidResponseFormat,
        CloudConnectorTimeout,
        CloudConnectorNameResolutionFailure,
        CloudConnectorDeviceError,
        ConnectorWebHandlerDeviceError,
        ConnectorWebHandlerBadRequestFormat,
        ConnectorWebHandlerNameResolutionFailure,
        SnmpHandlerBadRequestFormat,
        SnmpHandlerDeviceError,
        SnmpHandlerTimeout,
        XmppProxyBadRequestFormat,
        XmppProxyConnectorUnavailable,
        XmppProxyInternalError,
        XmppProxyInvalidResponseFormat,
        XmppProxyTimeout,
        XmppProxyConnectionFailure,
        XmppProxyXmppLogOnFailure,
        XmppProxyXmppServiceUnavailable
    }

    /// <summary>
    /// The three values form a scale: Disable, enabled only for Set, and enabled for both Get and
    /// Set.
    /// </summary>
    public enum ListEnableType
    {
        Disable,
        EnableOnSet,
        EnableOnGetSet
    }

    /// <summary>
    /// None (0) is the default; Disabled is separate from Failed, so a skipped ping is not reported
    /// as a failure.
    /// </summary>
    public enum PingStatus
    {
        None,
        Disabled,
        Success,
        Failed
    }

    public enum RequestOperationType
    {
        Get,
        Set,
        ToBeDetermined
    }

    public enum RequestStatusCode
    {
        Waiting,
        InProgress,
        Complete
    }

    public enum ResolvedDeviceInstanceInfo
    {
        DeviceModel,
        MCID,
        SerialNumber,
        MacAddress,
        NetworkModelNumber,
        NetworkFirmwareVersion,
        DeviceFirmwareVersion,
        SnmpVersionSupport
    }
}
