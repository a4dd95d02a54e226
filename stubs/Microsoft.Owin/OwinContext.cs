// Stand-in for Katana's OwinContext: the request read from the listener and a buffered response
// that the host writes back once the middleware has run.
namespace Microsoft.Owin
{
    public class OwinContext : IOwinContext
    {
        public OwinContext(OwinRequest request)
        {
            Request = request;
            Response = new OwinResponse();
        }

        public OwinRequest Request { get; }

        public OwinResponse Response { get; }
    }
}
