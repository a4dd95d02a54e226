/*
 * Web API endpoint that schedules a restart of the connector service. It replies at once with 200
 * and RestartScheduled, then restarts the service after the requested number of seconds. A restart
 * failure is only logged, because the response has already been sent.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class ConnectorRestartController: MonitorControllerBase
    {
        readonly IServiceControllerWrapper jamcServiceController;
        static readonly ITracer connectorRestartTracer = InstrumentationFactory.CreateTracer(typeof (ConnectorRestartController));

        public ConnectorRestartController(IServiceControllerWrapper wrapper)
        {
            jamcServiceController = wrapper;
        }

        /// <summary>
        /// Answers first and restarts the connector service Delay seconds later, so the connector
        /// takes the answer before it is stopped; a failed restart is only logged.
        /// </summary>
        [Route("internalAPI/ConnectorRestart")]
        public HttpResponseMessage Post(ConnectorRestartRequest requestData)
        {
            // The request type does not derive from CorrelatedData, so its id is copied into one
            // for validation. A null request is passed as null so that it is reported as missing
            // correlation data.
            var validation = ValidateRequestData(requestData == null ? null : new CorrelatedData { CorrelationId = requestData.CorrelationId });
            if (!validation.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, validation.Message);

            // The continuation is fire-and-forget and runs when the delay ends. For example, Delay
            // 5 returns the response now and calls RestartService about five seconds later.
            Task.Delay(TimeSpan.FromSeconds(requestData.Delay)).ContinueWith(t =>
            {
                try
                {
                    jamcServiceController.RestartService();
                }
                catch (Exception e)
                {
                    // The exception is logged with the correlation id, so the failure can be tied
                    // back to the request that scheduled it.
                    Tracer.ErrorMsg(BuildMessage(requestData.CorrelationId, "ConnectorRestart", "the connector service could not be restarted."), e);
                }
            });
            return Request.CreateResponse(HttpStatusCode.OK, new CorrelatedStatusData { CorrelationId = requestData.CorrelationId, Status = "RestartScheduled" });
        }

        protected override ITracer Tracer
        {
            get { return connectorRestartTracer; }
        }

        protected override string Name { get { return "monitor connector restart controller"; } }
    }
}
