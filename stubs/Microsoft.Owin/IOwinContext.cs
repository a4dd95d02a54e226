// Stand-in for Katana's IOwinContext: one request and its response as the middleware sees them.
namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        OwinRequest Request { get; }

        OwinResponse Response { get; }
    }
}
