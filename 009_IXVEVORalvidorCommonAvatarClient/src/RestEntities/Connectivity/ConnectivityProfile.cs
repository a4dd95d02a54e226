namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    /// <summary>
    /// The connectivity profile that an entity posts to ask the cloud for its connectivity configuration.
    /// </summary>
    public class ConnectivityProfile
    {
    }
}
