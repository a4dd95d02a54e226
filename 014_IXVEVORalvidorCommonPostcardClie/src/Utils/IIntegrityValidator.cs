using IXVEVO.Ralvidor.Common.PostcardClient.Entities;
using IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils
{
    /// <summary>
    /// Makes and checks the hashes and signatures of postcards and of negotiated keys.
    /// </summary>
    public interface IIntegrityValidator
    {
        void ValidateHashAndSignature(string inputContent, byte[] key, PostcardSignature postcardSignatureToBeValidated);

        PostcardSignature GenerateHashAndSignatures(string inputContent, byte[] key);

        PostcardSignature GenerateHashAndSignaturesForKeyNegotiation(string inputContent);

        void ValidateKeySignature(CipherData cipherData, ICipherKey cipherKey, byte[] signatureToBeValidated);

        byte[] GenerateKeySignature(byte[] array);
    }
}
