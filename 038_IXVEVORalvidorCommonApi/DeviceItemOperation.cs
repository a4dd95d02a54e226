namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// What to do with a configuration item.
    /// </summary>
    public enum DeviceItemOperation
    {
        Get,
        Set,
        Read,
        Replace
    }
}
