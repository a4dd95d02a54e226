/*
 * Event carrying, read-only, the IpRange that a large-subnet warning refers to, fixed at
 * construction.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryIgnoreLargeSubnetRangeWarning : Event
    {
        private IpRange range;

        public EventDiscoveryIgnoreLargeSubnetRangeWarning(IpRange range)
        {
            this.range = range;
        }


        public IpRange Range
        {
            get { return range; }
        }
    }
}
