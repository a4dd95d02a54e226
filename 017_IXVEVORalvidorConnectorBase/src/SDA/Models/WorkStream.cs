namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// The hub connection of a Smart Device Agent, by which work is sent to it.
    /// </summary>
    public class WorkStream
    {
        public string SdaId { get; set; }

        /// <summary>
        /// The hub connection id the agent's work is sent to.
        /// </summary>
        public string ClientId { get; set; }
    }
}
