namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The state of a discovery.
    /// </summary>
    public enum DiscoveryResponseStatus
    {
        Accepted,
        Active,
        Running,
        Done,
        Failed
    }
}
