/*
 * Abstract base whose one method returns the byte payload a subclass holds.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    public abstract class CipherData
    {
        public abstract byte[] GetCipherData();
    }
}
