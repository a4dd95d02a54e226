using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The device credentials the connector holds, by device id.
    /// </summary>
    public class CredentialsSyncResponse
    {
        public string ConnectorId { get; set; }
        public Dictionary<long, DeviceCredentials> Credentials { get; set; }
    }
}
