using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The connector settings asked for.
    /// </summary>
    public class RetrieveConnectorSettingsResponse
    {
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
        public State State { get; set; }
    }
}
