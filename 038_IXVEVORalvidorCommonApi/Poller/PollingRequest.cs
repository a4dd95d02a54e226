namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// Work about device polling.
    /// </summary>
    public class PollingRequest
    {
        public PollingWorkType WorkType { get; set; }
        public PollingInstructionSettings Settings { get; set; }
    }
}
