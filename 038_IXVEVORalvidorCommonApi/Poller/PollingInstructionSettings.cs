namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// Settings of the polling instructions.
    /// </summary>
    public class PollingInstructionSettings
    {
        public bool ResetState { get; set; }
    }
}
