namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// A piece of work sent to a Smart Device Agent over its work stream; the agent's answer carries
    /// the same WorkItemId.
    /// </summary>
    public class WorkRequest
    {
        public string WorkItemId { get; set; }
    }
}
