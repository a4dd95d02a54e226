namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to check its DNS name.
    /// </summary>
    public class CheckDnsRequest
    {
    }
}
