namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A device the cloud added or changed.
    /// </summary>
    public class ChangedDeviceRequest
    {
        public CacheDevice CacheDevice { get; set; }
        public bool IsNotified { get; set; }
    }
}
