/*
 * Event reporting an error from a named listener. The name is required, and a null name throws
 * DiscoveryException. The exception is optional, and the one-argument constructor stores null for
 * it. Both values are read-only after construction.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryListenerError : Event
    {
        private Exception e;
        private string listenerName;

        public EventDiscoveryListenerError(string listenerName, Exception e)
        {
            if (listenerName == null)
            {
                throw new DiscoveryException("Listener cannot be null");
            }
            this.listenerName = listenerName;
            this.e = e;
        }

        public EventDiscoveryListenerError(string listenerName)
            : this(listenerName, null)
        {
        }


        public string ListenerName
        {
            get { return listenerName; }
        }

        public Exception Exception
        {
            get { return e; }
        }
    }
}
