using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public class ScheduledUpgradeRequest : CorrelatedData
    {
        #region Public Properties

        /// <summary>
        /// Delay is in seconds. UpgradeScheduler converts it with TimeSpan.FromSeconds.
        /// </summary>
        public int Delay
        { get; set; }

        public string InstallerArguments
        { get; set; }

        public string InstallerLocation
        { get; set; }

        #endregion Public Properties
    }
}
