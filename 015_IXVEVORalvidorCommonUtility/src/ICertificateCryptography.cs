using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Pairs an Encrypt and a Decrypt over strings; the text from Encrypt is what Decrypt takes
    /// back.
    /// </summary>
    public interface ICertificateCryptography
    {
        /// <summary>
        /// Encrypts the given text
        /// </summary>
        /// <param name="plaintext">Text to encrypt</param>
        /// <returns>Encrypted text</returns>
        string Encrypt(string plaintext);

        /// <summary>
        /// Decrypts the given encrypted text
        /// </summary>
        /// <param name="encryptedText">Encrypted text to decrypt</param>
        /// <returns>Decrypted text</returns>
        string Decrypt(string encryptedText);
    }
}
