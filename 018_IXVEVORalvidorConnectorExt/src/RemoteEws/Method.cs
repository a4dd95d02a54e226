using System.Net.Http;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    /// <summary>
    /// HTTP method for the RemoteEws request.
    /// </summary>
    public enum Method
    {
        /// <summary>
        /// Member names match the HTTP verb names, so they can be mapped to an HTTP method by name.
        /// </summary>
        GET,
        POST,
        PUT,
        DELETE
    }
}
