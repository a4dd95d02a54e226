namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    /// <summary>
    /// The connectivity configuration that the cloud gives an entity for its signal loop.
    /// </summary>
    public class ConnectivityConfig
    {
    }
}
