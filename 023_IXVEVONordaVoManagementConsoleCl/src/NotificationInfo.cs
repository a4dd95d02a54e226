using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Notification info.
    /// </summary>
    public class NotificationInfo
    {
        /// <summary>
        /// Gets or sets error info type
        /// </summary>
        public NotificationErrorType ErrorInfo { get; set; }

        /// <summary>
        /// Gets or sets notification info type
        /// </summary>
        public NotificationInformationType NotificationInfoType { get; set; }

        /// <summary>
        /// Gets or sets notification event type
        /// </summary>
        public NotificationEventType NotificationEventType { get; set; }

        /// <summary>
        /// Gets or sets client module name
        /// </summary>
        public ClientModuleName ModuleName { get; set; }

        /// <summary>
        /// Gets or sets message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets version number
        /// </summary>
        public string VersionNumber { get; set; }
    }
}
