/*
 * Event carrying a discovered NetworkNode together with its CredentialList and a free-form data
 * string. Only the node is checked, and a null node throws DiscoveryException; credentials and
 * data may be null. The public setters replace any of the three without re-checking, so
 * DiscoveredNode can still become null after construction.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class EventDiscoveryNodeDiscovered : Event
    {
        private NetworkNode discoveredNode;
        private CredentialList credentials;
        private string data;

        public EventDiscoveryNodeDiscovered(NetworkNode discoveredNode, CredentialList credentials, string data)
        {
            if (discoveredNode == null)
            {
                throw new DiscoveryException("Node cannot be null");
            }
            this.discoveredNode = discoveredNode;
            this.credentials = credentials;
            this.data = data;
        }

        public NetworkNode DiscoveredNode
        {
            get { return discoveredNode; }
            set { discoveredNode = value; }
        }

        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        public CredentialList Credentials
        {
            get { return credentials; }
            set { credentials = value; }
        }
    }
}
