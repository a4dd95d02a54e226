namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The kind of a configuration item.
    /// </summary>
    public enum ConfigItemType
    {
        RO,
        Collection
    }
}
