namespace IXVEVO.Ralvidor.Common.PostcardClient
{
    /// <summary>
    /// The postcard (signed, encrypted envelope) that an entity's registration and secret refresh travel in.
    /// </summary>
    public interface IPostcard
    {
    }
}
