namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of a DNS check.
    /// </summary>
    public class CheckDnsResponse
    {
        public DnsResultType DnsResultType { get; set; }
        public State State { get; set; }
    }
}
