/*
 * Kinds of command interpreter balloon notification, numbered 0 to 3; OkayCancelChoice is 3.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
  public enum CommandInterpreterBalloonPayloadNotificationType
    {
        Information = 0,
        Warning,
        Error,
        OkayCancelChoice
    }
}
