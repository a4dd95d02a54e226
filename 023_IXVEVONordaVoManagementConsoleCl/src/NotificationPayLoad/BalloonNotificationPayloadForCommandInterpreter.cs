/*
 * Holds a balloon notification type and message meant for the command interpreter, plus a command
 * GUID string.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class BalloonNotificationPayloadForCommandInterpreter
    {
        /// <summary>
        /// Bollon notification type
        /// </summary>
        public CommandInterpreterBalloonPayloadNotificationType NotificationType { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Plain settable string with no format check; it starts out null.
        /// </summary>
        public string CommandGuid { get; set; }

    }
}
