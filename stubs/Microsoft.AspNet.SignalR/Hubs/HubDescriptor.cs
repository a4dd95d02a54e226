// Stand-in for SignalR's HubDescriptor: the hub type an activator is asked to create.
using System;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubDescriptor
    {
        public string Name { get; set; }

        public Type HubType { get; set; }
    }
}
