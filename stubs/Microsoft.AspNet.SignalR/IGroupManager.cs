// Stand-in for SignalR's IGroupManager: adds and removes connections from named groups.
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);

        Task Remove(string connectionId, string groupName);
    }
}
