// Stand-in for SignalR's HubCallerContext: which connection a hub call comes from.
namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }

        /// <summary>
        /// The query string the client connected with.
        /// </summary>
        public System.Collections.Specialized.NameValueCollection QueryString { get; } = new System.Collections.Specialized.NameValueCollection();
    }
}
