/*
 * Declares a SignalR hub: its caller context and group manager, callbacks for connecting,
 * disconnecting and reconnecting, a way to disconnect a work stream by SDA id, and result
 * callbacks for HTTP, LEDM HTTP, PML and SNMP work responses.
 */
namespace IXVEVO.Ralvidor.Connector.Base.SDA
{
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Hubs;
    using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
    using System.Threading.Tasks;

    public interface IMainHub
    {
        HubCallerContext Context { get; set; }

        IGroupManager Groups { get; set; }

        void DisconnectWorkStream(string sdaId);

        IHubConnectionContext<object> GetClients();

        void HttpMessageResult(HttpWorkResponse workResponse);

        void LedmHttpMessageResult(LedmHttpWorkResponse workResponse);

        Task OnConnected();

        Task OnDisconnected(bool stopCalled);

        Task OnReconnected();

        void PmlMessageResult(PmlWorkResponse workResponse);

        void SnmpHttpResult(SnmpHttpWorkResponse workResponse);
    }
}
