namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// A key that a postcard cipher encrypts or decrypts with.
    /// </summary>
    public interface ICipherKey
    {
    }
}
