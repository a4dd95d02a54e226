/*
 * Event carrying a resolved NetworkNode and its CredentialList. The constructor throws
 * DiscoveryException for a null node but accepts null credentials, and the setters later replace
 * either value with no check.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryNodeResolved : Event
    {
        private NetworkNode resolvedNode;
        private CredentialList credentials;

        public EventDiscoveryNodeResolved(NetworkNode resolvedNode, CredentialList credentials)
        {
            if (resolvedNode == null)
            {
                throw new DiscoveryException("Node cannot be null");
            }
            this.resolvedNode = resolvedNode;
            this.credentials = credentials;
        }

        public NetworkNode ResolvedNode
        {
            get { return resolvedNode; }
            set { resolvedNode = value; }
        }

        public CredentialList Credentials
        {
            get { return credentials; }
            set { credentials = value; }
        }
    }
}
