namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    /// <summary>
    /// A info class
    /// </summary>
    public class BalloonNotificationPayload
    {
        /// <summary>
        /// Bollon notification type
        /// </summary>
        public BalloonPayloadNotificationType NotificationType { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Is general panel visible
        /// </summary>
        public bool GeneralpanelVisibleTrueFalse { get; set; }
        
        /// <summary>
        /// Hide close button
        /// </summary>
        public bool HideCloseButton { get; set; }
    }    
}
