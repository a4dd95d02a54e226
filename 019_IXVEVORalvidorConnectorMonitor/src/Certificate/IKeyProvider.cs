/*
 * Generates an RSA key pair and returns it as RSAParameters.
 */
using System.Security.Cryptography;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    internal interface IKeyProvider
    {
        RSAParameters GenerateRsaKeyPair();
    }
}
