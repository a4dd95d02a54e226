// Stand-in for SignalR's IHubConnectionContext: the client objects a hub can call.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubConnectionContext<T>
    {
        T All { get; }

        T Client(string connectionId);

        T Group(string groupName);
    }
}
