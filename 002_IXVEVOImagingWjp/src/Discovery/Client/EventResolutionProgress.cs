/*
 * Immutable event reporting node resolution progress for a discovery Guid: the total node count,
 * the nodes resolved so far and a percentage. The constructor takes totalNodes before
 * nodesResolved. Each number is only checked for being negative, in that order, and the first
 * failure throws DiscoveryException. The values are not compared with one another or capped at
 * 100.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventResolutionProgress : Event
    {
        private Guid guidDiscovery = Guid.Empty;
        private int nodesResolved;
        private int percentComplete;
        private int totalNodes;

        public EventResolutionProgress(Guid guidDiscovery, int totalNodes, int nodesResolved, int percentComplete)
        {
            this.guidDiscovery = guidDiscovery;

            if (totalNodes < 0)
            {
                throw new DiscoveryException("Total Nodes cannot be negative");
            }
            this.totalNodes = totalNodes;

            if (nodesResolved < 0)
            {
                throw new DiscoveryException("Nodes Resolved cannot be negative");
            }
            this.nodesResolved = nodesResolved;

            if (percentComplete < 0)
            {
                throw new DiscoveryException("Percent Complete cannot be negative");
            }
            this.percentComplete = percentComplete;
        }


        public Guid GuidDiscovery
        {
            get { return guidDiscovery; }
        }

        public int TotalNodes
        {
            get { return totalNodes; }
        }

        public int NodesResolved
        {
            get { return nodesResolved; }
        }

        public int PercentComplete
        {
            get { return percentComplete; }
        }
    }
}
