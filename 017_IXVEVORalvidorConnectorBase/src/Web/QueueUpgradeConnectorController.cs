using System;
using System.Net;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public class QueueUpgradeConnectorData
    {
        public string Version { get; set; }
        public string OriginalVersion { get; set; }
    }

    [RoutePrefix("api/queueUpgradeConnector")]
    public class QueueUpgradeConnectorController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(QueueUpgradeConnectorController));
        private readonly IConnector cloudProxy;

        public QueueUpgradeConnectorController(IConnector cloudProxy)
        {
            Guard.ArgumentNotNull(cloudProxy, nameof(cloudProxy));
            this.cloudProxy = cloudProxy;
        }

        /// <summary>
        /// Callers must send an X-API-KEY header that passes validation; otherwise
        /// RequireApiKeyAttribute answers 401 before this body runs.
        /// </summary>
        [RequireApiKey]
        [Route("")]
        public async System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> Post(QueueUpgradeConnectorData data)
        { 
            Tracer.DebugMsg("Entering QueueUpgradeConnectorAsync Post Method");
            // A missing body binds to null and is answered with 400.
            if (data == null) 
            {
                Tracer.DebugMsg("version is null. Throwing HttpException");
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            // The response from the cloud proxy is passed back to the caller unchanged, status
            // code included.
            var queueUpgradeStatusCode = await this.cloudProxy.QueueUpgradeConnectorAsync(data);

            return queueUpgradeStatusCode;            
        }


    }

}
