// Stand-in for SignalR's IHubCallerConnectionContext: the clients, seen from one caller.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }

        T Others { get; }
    }
}
