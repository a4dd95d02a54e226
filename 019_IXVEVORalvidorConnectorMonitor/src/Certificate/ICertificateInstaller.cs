/*
 * Installs a certificate or uninstalls it and reports success as a bool; each call carries a
 * correlation id.
 */
using System;
using IXVEVO.Ralvidor.Connector.Monitor.Certificate.X509;

namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    public interface ICertificateInstaller
    {
        bool TryInstall(IX509Certificate certificate, Guid correlationId);

        bool Uninstall(Guid correlationId);
    }
}
