namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The connector that a registering connector is associated with.
    /// </summary>
    public enum CloudProxyIdentificationAssociatedCloudProxyID
    {
        None
    }
}
