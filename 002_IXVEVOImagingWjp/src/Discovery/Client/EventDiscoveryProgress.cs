/*
 * Immutable event reporting discovery progress: a discovery Guid, the method name, the count of
 * nodes found and a percentage. The constructor checks, in order, for a null method name, a
 * negative node count and a negative percentage, throwing DiscoveryException at the first failure.
 * Only the lower bound is enforced, so a percentComplete of 150 is stored as given.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryProgress : Event
    {
        private Guid guidDiscovery = Guid.Empty;
        private string discoveryMethod;
        private int nodesDiscovered;
        private int percentComplete;

        public EventDiscoveryProgress(Guid guidDiscovery, string discoveryMethod, int nodesDiscovered, int percentComplete)
        {
            // The Guid is stored before any check, and every value, including Guid.Empty, is
            // accepted.
            this.guidDiscovery = guidDiscovery;

            if (discoveryMethod == null)
            {
                throw new DiscoveryException("Discovery Method cannot be null");
            }
            this.discoveryMethod = discoveryMethod;

            if (nodesDiscovered < 0)
            {
                throw new DiscoveryException("Number of Nodes Discovered cannot be Negative");
            }
            this.nodesDiscovered = nodesDiscovered;

            if (percentComplete < 0)
            {
                throw new DiscoveryException("Percent Complete cannot be Negative");
            }
            this.percentComplete = percentComplete;
        }


        public Guid GuidDiscovery
        {
            get { return guidDiscovery; }
        }

        public string DiscoveryMethod
        {
            get { return discoveryMethod; }
        }

        public int NodesDiscovered
        {
            get { return nodesDiscovered; }
        }

        public int PercentComplete
        {
            get { return percentComplete; }
        }
    }
}
