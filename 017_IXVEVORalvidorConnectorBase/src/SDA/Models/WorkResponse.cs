namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// An agent's answer to a work request; WorkItemId names the request it answers.
    /// </summary>
    public class WorkResponse
    {
        public string WorkItemId { get; set; }
    }
}
