// Stand-in for SignalR's group manager: group membership kept in process.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class GroupManager : IGroupManager
    {
        public Task Add(string connectionId, string groupName)
        {
            HubConnections.Groups.GetOrAdd(groupName, name => new ConcurrentDictionary<string, byte>())[connectionId] = 0;
            return Task.FromResult(0);
        }

        public Task Remove(string connectionId, string groupName)
        {
            if (HubConnections.Groups.TryGetValue(groupName, out var members))
            {
                members.TryRemove(connectionId, out _);
            }
            return Task.FromResult(0);
        }
    }
}
