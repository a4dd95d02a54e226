using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work synchronizing device credentials between the cloud and the connector.
    /// </summary>
    public class CredentialsSyncRequest
    {
        public string ConnectorId { get; set; }
        public SyncType SyncRequest { get; set; }
        public Dictionary<long, DeviceCredentials> Credentials { get; set; }
    }
}
