namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of a DNS check.
    /// </summary>
    public enum DnsResultType
    {
        Determined,
        Mismatch,
        CannotDetermineFqdn
    }
}
