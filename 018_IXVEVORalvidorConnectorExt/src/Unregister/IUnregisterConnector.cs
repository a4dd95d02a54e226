namespace IXVEVO.Ralvidor.Connector.Ext.Unregister
{
    /// <summary>
    /// Handles the connector's own unregistration.
    /// </summary>
    public interface IUnregisterConnector
    {
        /// <summary>
        /// Force the connector unregistration
        /// </summary>
        void ForceConnectorUnregistration();

        /// <summary>
        /// Timeout the unregistration on a connector registration in the mds dataset.
        /// </summary>
        void TimeoutConnectorRegistration(bool traceMessage);
    }
}
