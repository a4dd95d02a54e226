namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The kind of connector.
    /// </summary>
    public enum CloudProxyInformationCloudProxyType
    {
        Activation,
        Diagnostic,
        EWS,
        JaccIsv,
        WebUi
    }
}
