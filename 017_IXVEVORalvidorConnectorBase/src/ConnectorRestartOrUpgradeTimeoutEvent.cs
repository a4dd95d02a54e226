using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Code.EventRouter;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    ///     Event describing a timeout of a connector restart or upgrade.
    /// </summary>
    public class ConnectorRestartOrUpgradeTimeoutEvent : RalvidorEvent
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ConnectorRestartOrUpgradeTimeoutEvent" /> class.
        /// </summary>
        public ConnectorRestartOrUpgradeTimeoutEvent()
        {
        }
    }
}
