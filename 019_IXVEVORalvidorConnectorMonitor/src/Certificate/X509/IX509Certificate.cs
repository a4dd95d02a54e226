/*
 * A read-only view of an X.509 certificate: subject, issuer, validity window, thumbprint, public
 * key, whether a private key is present, and its raw bytes.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509
{
    public interface IX509Certificate
    {
        bool HasPrivateKey { get; }

        string Issuer { get; }

        DateTime NotBefore { get; }

        DateTime NotAfter { get; }

        string PublicKey { get; }

        byte[] ToRawData();

        string Subject { get; }

        string Thumbprint { get; }
    }
}
