using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    /// <summary>
    /// Holds the service controller wrapper for the connector service.
    /// </summary>
    public class ConnectorRestartController: MonitorControllerBase
    {
        readonly IServiceControllerWrapper jamcServiceController;
        static readonly ITracer connectorRestartTracer = InstrumentationFactory.CreateTracer(typeof (ConnectorRestartController));

        public ConnectorRestartController(IServiceControllerWrapper wrapper)
        {
            jamcServiceController = wrapper;
        }

        protected override ITracer Tracer
        {
            get { return connectorRestartTracer; }
        }

        protected override string Name { get { return "monitor connector restart controller"; } }
    }
}
