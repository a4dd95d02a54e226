#region Using Directives

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;

#endregion

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    ///     Event describing a status change of the connector.
    /// </summary>
    public class ConnectorStatusChangedEvent : RalvidorEvent
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConnectorStatusChangedEvent" /> class.
        /// </summary>
        /// <param name="status">The connector status.</param>
        public ConnectorStatusChangedEvent(ConnectorStatus status)
        {
            Status = status;
            // The status is also stored as a string event property, so routed consumers can read
            // it without the typed property.
            this["Status"] = Status.ToString();
        }

        /// <summary>
        ///     Gets the connector status.
        /// </summary>
        /// <value>The status.</value>
        public ConnectorStatus Status { get; private set; }
    }
}
