namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Returns a PingResult containing the name of the Connector service.
    /// </summary>
    public class PingResult
    {
        /// <summary>
        /// Gets or sets the name of the Service
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Returns a HealthResult containing the name and status of the Connector service.
    /// </summary>
    public class HealthResult
    {
        /// <summary>
        /// Gets or sets the name of the Service
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the status of the service
        /// </summary>
        public string Status { get; set; }
    }
}
