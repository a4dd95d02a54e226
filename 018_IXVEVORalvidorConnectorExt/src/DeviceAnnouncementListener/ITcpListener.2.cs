/*
 * Wraps a TCP listener so it can be started, stopped, and accept clients asynchronously.
 */
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    public interface ITcpListener
    {
        void Start();
        void StopListener();
        Task<TcpClient> AcceptTcpClientAsync();
    }
}
