namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Which way credentials are synchronized.
    /// </summary>
    public enum SyncType
    {
        Get,
        Set
    }
}
