using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking the connector to change the named settings.
    /// </summary>
    public class UpdateConnectorSettingsRequest
    {
        public Dictionary<string, string> Settings { get; set; }
    }
}
