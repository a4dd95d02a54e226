/*
 * Event carrying the Guid of a discovery and its DiscoveryResult. The one-argument constructor
 * records DiscoveryResult.Success, so any other result must be passed to the two-argument
 * constructor. Both values can be replaced through their setters after construction.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryComplete : Event
    {
        private Guid guidDiscovery = Guid.Empty;
        private DiscoveryResult result;

        public EventDiscoveryComplete(Guid guidDiscovery)
            : this(guidDiscovery, DiscoveryResult.Success)
        {
        }

        public EventDiscoveryComplete(Guid guidDiscovery, DiscoveryResult result)
        {
            this.guidDiscovery = guidDiscovery;
            this.result = result;
        }

        public Guid GuidDiscovery
        {
            get { return guidDiscovery; }
            set { guidDiscovery = value; }
        }

        public DiscoveryResult Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
