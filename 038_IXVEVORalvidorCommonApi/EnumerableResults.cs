using System.Collections;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A list result of the local API, wrapped so that it can be paged and filtered.
    /// </summary>
    public class EnumerableResults
    {
        public IEnumerable Results { get; set; }
    }
}
