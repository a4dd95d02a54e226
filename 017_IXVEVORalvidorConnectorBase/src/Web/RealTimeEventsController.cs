using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web.External;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    public class RealTimeEventsController : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof (RealTimeEventsController));
        private readonly IWorkHandler workHandler;
        private readonly IRealTimeEventUtility realTimeUtility;
        private readonly IWebApiShutdown webApiShutdown;

        public RealTimeEventsController(IEnumerable<IWorkHandler> workHandlers, IRealTimeEventUtility realTimeUtility, IWebApiShutdown webApiShutdown)
        {
            // Only the first handler registered for RealTimeEventNotification is used; with none,
            // Post answers 404.
            this.workHandler = workHandlers.FirstOrDefault(x => x.WorkType == WorkType.RealTimeEventNotification);
            this.realTimeUtility = realTimeUtility;
            this.webApiShutdown = webApiShutdown;
        }

        /// <summary>
        /// Excluded from generated API descriptions and marked for anonymous access.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpPost]
        [Route("jamc/api/eventsink")]
        [AllowAnonymousAccess]
        public HttpResponseMessage Post(RealTimeEvent realTimeEvent)
        {
            Tracer.DebugMsg("RealTimeEventsController Post Method");
            Guard.ArgumentNotNull(realTimeEvent, nameof(realTimeEvent));
            if (this.workHandler == null)
            {
                Tracer.DebugMsg("No workhandler present to handle realtimeevents request");
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            if (!realTimeEvent.Token.ToUpperInvariant().StartsWith("JAMSUBSCRIPTION", StringComparison.OrdinalIgnoreCase))
            {
                Tracer.DebugMsg("Ignored RealTimeEvents notification due to invalid token");
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            // The device id follows the first colon, so "JAMSUBSCRIPTION:42" gives 42 and anything
            // after a second colon is ignored. A token without a colon gets 400, and a non-numeric
            // id makes long.Parse throw FormatException.
            var tokenParts = realTimeEvent.Token.Split(':');
            string token = tokenParts.Length > 1 ? tokenParts[1] : null;
            if (token != null)
            {
                var deviceId = long.Parse(token, CultureInfo.InvariantCulture);
                var work = this.realTimeUtility.BuildWork(realTimeEvent.Events, deviceId);
                // The returned task is not awaited, so 204 means the work was handed over, not
                // that it finished.
                this.workHandler.HandleAsync(work, this.webApiShutdown.Token);
                Tracer.InfoMsg("Successfully posted RealTimeEvents to work handler for processing");
                return new HttpResponseMessage(HttpStatusCode.NoContent);
            }
            
            Tracer.WarningMsg("RealTimeEventsController Post Method - Received Bad Request");
            return new HttpResponseMessage(HttpStatusCode.BadRequest);
        }
    }
}
