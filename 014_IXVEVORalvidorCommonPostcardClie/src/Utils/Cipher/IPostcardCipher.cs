namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// Encrypts and decrypts postcard keys (with a cipher key) and postcard contents (with a key and an IV).
    /// </summary>
    public interface IPostcardCipher
    {
        byte[] Decrypt(CipherData cipherData, ICipherKey cipherKey);

        byte[] Encrypt(byte[] cipherData, ICipherKey cipherKey);

        byte[] Decrypt(byte[] content, byte[] key, byte[] iv);

        byte[] Encrypt(byte[] content, byte[] key, byte[] iv);
    }
}
