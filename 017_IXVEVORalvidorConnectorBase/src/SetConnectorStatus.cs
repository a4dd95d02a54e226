namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;

    /// <summary>
    /// Sets connector status.  Used mostly for the WMWrapper
    /// </summary>
    /// <param name="status">connector status from the WMWrapper</param>
    public delegate void SetConnectorStatus(ConnectorStatus status);
}
