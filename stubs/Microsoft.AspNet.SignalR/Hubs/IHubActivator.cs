// Stand-in for SignalR's IHubActivator: creates the hub object for each connection.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubActivator
    {
        IHub Create(HubDescriptor descriptor);
    }
}
