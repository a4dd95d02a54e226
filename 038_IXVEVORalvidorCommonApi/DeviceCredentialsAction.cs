namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// What to do with device credentials.
    /// </summary>
    public enum DeviceCredentialsAction
    {
        Update,
        UpdateLocal,
        Verify,
        Delete
    }
}
