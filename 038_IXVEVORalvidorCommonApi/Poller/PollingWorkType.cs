namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// What polling work asks for.
    /// </summary>
    public enum PollingWorkType
    {
        GetPollingInstructions
    }
}
