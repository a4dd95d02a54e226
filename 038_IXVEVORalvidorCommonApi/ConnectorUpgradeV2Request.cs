namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to upgrade itself.
    /// </summary>
    public class ConnectorUpgradeV2Request
    {
    }
}
