namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to refresh its device cache.
    /// </summary>
    public class DeviceCacheRequest
    {
        public bool FlushAndReplaceIsRequested { get; set; }
    }
}
