namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// Hands out a fresh HttpTestWebClient on every call. No instance is shared.
    /// </summary>
    public class HttpTestWebClientFactory : IHttpWebClientFactory
    {
        public IHttpWebClient Create()
        {
            return new HttpTestWebClient();
        }
    }
}
