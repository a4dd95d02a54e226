namespace IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity
{
    /// <summary>
    /// A link to one of an entity's connectivity configurations.
    /// </summary>
    public class Link
    {
    }
}
