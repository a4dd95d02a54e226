namespace IXVEVO.IndependentDiscovery
{
    /// <summary>
    /// The rest of DiscoveryAgent: binds the agent to the discovery singleton and to the client's
    /// callback object.
    /// </summary>
    partial class DiscoveryAgent
    {
        /// <summary>
        /// Called from the constructor: takes the process-wide discovery instance, starts with
        /// empty ticket lists and points the two callbacks at the client object.
        /// </summary>
        private void Initialize()
        {
            _discovery = IndyDiscovery.Instance;
            _tickets = new PrinterIdentificationTicketCollection();
            _ticketsCopy = new PrinterIdentificationTicketCollection();
            _nodesResolvedDelegate = _callBackObject.NodesDiscovered;
            _discoveryCompletedDelegate = _callBackObject.DiscoveryComplete;
        }
    }
}
