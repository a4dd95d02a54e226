/*
 * Saves an RSA key pair under a correlation id and reads it back as a string, given the public
 * key.
 */
using System.Security.Cryptography;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface IKeyRepository
    {
        void SaveKeyPair(RSAParameters keyPair, string correlationId);

        string ReadKeyPair(RSAParameters publicKey, string correlationId);
    }
}
