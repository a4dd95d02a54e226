/*
 * Event carrying one discovery Guid, given at construction and replaceable through the setter.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryStarted : Event
    {
        private Guid guidDiscovery = Guid.Empty;

        public EventDiscoveryStarted(Guid guidDiscovery)
        {
            this.guidDiscovery = guidDiscovery;
        }

        public Guid GuidDiscovery
        {
            get { return guidDiscovery; }
            set { guidDiscovery = value; }
        }
    }
}
