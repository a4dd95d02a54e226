using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work asking for the named connector settings.
    /// </summary>
    public class RetrieveConnectorSettingsRequest
    {
        public List<string> RequestedSettings { get; set; }
    }
}
