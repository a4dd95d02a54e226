namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A range of IPv4 addresses to discover.
    /// </summary>
    public class DiscoveryRange
    {
        public string StartIP { get; set; }
        public string EndIP { get; set; }
    }
}
