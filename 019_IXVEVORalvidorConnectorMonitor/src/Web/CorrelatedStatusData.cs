/*
 * Adds a status string to a correlation id for responses.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class CorrelatedStatusData: CorrelatedData
    {
        public string Status { get; set; }
    }
}
