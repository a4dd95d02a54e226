namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Schedule parameters.
    /// </summary>
    public class ScheduleParams
    {
        /// <summary>
        /// Gets or sets a value indicating schedule status
        /// </summary>
        public string JamcScheduleStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating discovery settings
        /// </summary>
        public string JamcDiscoverySettings { get; set; }
    }
}
