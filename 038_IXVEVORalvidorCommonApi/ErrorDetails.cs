using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Details of a failed operation, as named parameters.
    /// </summary>
    public class ErrorDetails
    {
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }
}
