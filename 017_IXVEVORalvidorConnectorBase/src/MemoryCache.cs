namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;

    /// <summary>
    /// Values shared in memory across the connector's modules.
    /// </summary>
    public static class MemoryCache
    {
        /// <summary>
        /// Hosts of the printers reached through a remote EWS session; their certificates are
        /// validated without changing the connector status.
        /// </summary>
        public static HashSet<string> RemoteEwsRequestUriHost { get; } = new HashSet<string>();
    }
}
