using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A typed list result of the local API. The property Results is set by name.
    /// </summary>
    public class EnumerableResults<T>
    {
        public IEnumerable<T> Results { get; set; }
    }
}
