namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The kind of a piece of work from the cloud, and the work type a work result answers.
    /// Work handlers are found by this value, so each member names one job.
    /// </summary>
    public enum WorkType
    {
        Unknown,
        Device,
        Discovery,
        DiscoveryByHostName,
        DiscoveryMonitor,
        CredentialUpdate,
        CredentialsSync,
        Polling,
        Poll,
        AssessAndRemediate,
        Remediation,
        ConfigGeneric,
        ChangeDeviceList,
        InvalidDeviceList,
        DeleteFleetDevice,
        DeviceResponse,
        DeviceCacheMissingDeviceResponse,
        SaveCloudCache,
        GetStateConfig,
        Identify,
        ImportDeviceResolution,
        FirmwareKickPull,
        DeviceDiagnostics,
        DevicePollRealTimeEvents,
        RealTimeEventNotification,
        StartRemoteEwsSession,
        InitiatePrintQualityWork,
        MVGetDeviceDataRequest,
        MVInvokeOpRequest,
        MVDeviceResponse,
        Csr,
        CloudConnect,
        Unregister,
        CheckDns,
        ConnectorSettings,
        GetConnectorSettings,
        UpdateConnectorSettings,
        RetrieveLogFiles,
        ConnectorUpgradeV2,
        ConnectorRestart,
        CancelDiscovery,
        FirmwareUpgrade,
        SmartUX
    }
}
