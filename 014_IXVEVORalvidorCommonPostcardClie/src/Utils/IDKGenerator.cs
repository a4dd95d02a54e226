namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Derives a key from a password and a salt.
    /// </summary>
    public interface IDKGenerator
    {
        byte[] GenerateDK(byte[] password, byte[] salt);
    }
}
