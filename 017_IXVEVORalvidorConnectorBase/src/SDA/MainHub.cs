namespace IXVEVO.Ralvidor.Connector.Base.SDA
{
    using System.Threading.Tasks;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Hubs;

    /// <summary>
    /// The hub the Smart Device Agents connect to: each connection opens the agent's work stream,
    /// and the results the agents send complete the pending work items.
    /// </summary>
    public class MainHub : Hub, IMainHub
    {
        /// <summary>
        /// The query string parameter an agent connects with, naming itself.
        /// </summary>
        public const string SdaIdParameter = "sdaId";

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(MainHub));

        private readonly IWorkStreamManager workStreamManager;

        public MainHub(IWorkStreamManager workStreamManager)
        {
            this.workStreamManager = workStreamManager;
        }

        public void DisconnectWorkStream(string sdaId)
        {
            this.workStreamManager.RemoveWorkStream(sdaId);
        }

        /// <summary>
        /// The agents' clients. A hub made by the container for a controller is not in a hub call
        /// and has no Clients of its own, so it reaches them through the hub context.
        /// </summary>
        public IHubConnectionContext<object> GetClients()
        {
            return this.Clients ?? GlobalHost.ConnectionManager.GetHubContext<MainHub>().Clients;
        }

        public void HttpMessageResult(HttpWorkResponse workResponse)
        {
            CompleteWork(workResponse);
        }

        public void LedmHttpMessageResult(LedmHttpWorkResponse workResponse)
        {
            CompleteWork(workResponse);
        }

        public override Task OnConnected()
        {
            OpenWorkStream();
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            string sdaId = this.Context.QueryString[SdaIdParameter];
            var stream = this.workStreamManager.GetWorkStream(sdaId);
            if (stream != null && stream.ClientId == this.Context.ConnectionId)
            {
                this.workStreamManager.RemoveWorkStream(sdaId);
            }

            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            OpenWorkStream();
            return base.OnReconnected();
        }

        public void PmlMessageResult(PmlWorkResponse workResponse)
        {
            CompleteWork(workResponse);
        }

        public void SnmpHttpResult(SnmpHttpWorkResponse workResponse)
        {
            CompleteWork(workResponse);
        }

        private void OpenWorkStream()
        {
            string sdaId = this.Context.QueryString[SdaIdParameter];
            if (!string.IsNullOrEmpty(sdaId))
            {
                this.workStreamManager.CreateWorkStream(sdaId, this.Context.ConnectionId);
                Tracer.InfoMsg("et=SDA, SdaDeviceId=" + sdaId + ", msg=WorkStreamOpened");
            }
        }

        private void CompleteWork(WorkResponse workResponse)
        {
            var work = this.workStreamManager.GetTaskWork(workResponse?.WorkItemId);
            if (work == null)
            {
                Tracer.WarningMsg("et=SDA, msg=ResultForUnknownWorkItem, workItemId=" + workResponse?.WorkItemId);
                return;
            }

            work.TrySetResult(workResponse);
        }
    }
}
