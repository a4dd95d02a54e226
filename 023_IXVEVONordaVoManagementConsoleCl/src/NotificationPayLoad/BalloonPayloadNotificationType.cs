/*
 * Kinds of balloon notification: ErrorMessage and NewError equal Error (2), so WindowOpen is 3.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
  public enum BalloonPayloadNotificationType
    {
        Information = 0,
        Warning,
        Error,
        // Names other versions use.
        ErrorMessage = Error,
        NewError = Error,
        WindowOpen
    }
}
