/*
 * Delay is the number of seconds to wait before restarting.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class ConnectorRestartRequest
    {
        public string CorrelationId { get; set; }
        public int Delay { get; set; }
    }
}
