namespace IXVEVO.Ralvidor.Common.Api.Proxy.Poller
{
    /// <summary>
    /// The answer to polling work.
    /// </summary>
    public class PollingResponse
    {
    }
}
