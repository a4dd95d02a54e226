namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// What a polling instruction polls.
    /// </summary>
    public enum PollingInstructionType
    {
        Discovery,
        AR,
        MultivendorSupply
    }
}
