/*
 * Binds a TLS certificate thumbprint to a port and removes that binding. It can also check whether
 * a port is bound at all or bound to a given thumbprint. Each call carries a correlation id.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Monitor.HttpConfiguration
{
    public interface ITlsPortAssociator
    {
        Guid ApplicationId { get; }

        bool Associate(Guid correlationId, int port, string thumbprint);

        bool IsAssociated(Guid correlationId, int port);

        bool IsAssociatedWithThumbprint(Guid correlationId, int port, string thumbprint);

        bool RemoveAssociation(Guid correlationId, int port);
    }
}
