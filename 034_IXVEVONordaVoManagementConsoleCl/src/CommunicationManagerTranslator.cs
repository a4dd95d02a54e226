/*
 * Converts the notification type carried by either of two service contracts into the tray's own
 * NotificationType, which is used for balloon pop-ups. Both overloads map Error, Information and
 * Warning one to one, and treat any other value as Error.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    public class CommunicationManagerTranslator
    {
        #region contractTranslations

        /// <summary>
        /// Maps the balloon contract's type: for example, Warning returns NotificationType.Warning,
        /// while an undefined numeric value cast to the enum falls to the default branch and
        /// returns Error.
        /// </summary>
        internal NotificationType BaloonDataContractNotificationTypeToPopup(BalloonDataContractNotificationType balloonDataContractNotificationType)
        {
            // This initial Error value is always overwritten, because every branch of the switch,
            // including default, assigns it.
            NotificationType notificaionType = NotificationType.Error;
            switch (balloonDataContractNotificationType)
            {
                case BalloonDataContractNotificationType.Error:
                    notificaionType = NotificationType.Error;
                    break;
                case BalloonDataContractNotificationType.Information:
                    notificaionType = NotificationType.Information;
                    break;
                case BalloonDataContractNotificationType.Warning:
                    notificaionType = NotificationType.Warning;
                    break;
                // Any value outside the three named members, such as an out-of-range cast, is
                // shown as an error rather than dropped.
                default:
                    notificaionType = NotificationType.Error;
                    break;
                    
            }
            return notificaionType;
        }

        /// <summary>
        /// Same mapping for the command-interpreter payload enum; the overload is chosen by the
        /// argument's static type, so callers use one method name for both contracts.
        /// </summary>
        internal NotificationType BaloonDataContractNotificationTypeToPopup(CommandInterpreterContractBalloonPayloadNotificationType commandInterpreterContractBalloonPayloadNotificationType )
        {
            NotificationType notificaionType = NotificationType.Error;
            switch (commandInterpreterContractBalloonPayloadNotificationType)
            {
                case CommandInterpreterContractBalloonPayloadNotificationType.Error:
                    notificaionType = NotificationType.Error;
                    break;
                case CommandInterpreterContractBalloonPayloadNotificationType.Information:
                    notificaionType = NotificationType.Information;
                    break;
                case CommandInterpreterContractBalloonPayloadNotificationType.Warning:
                    notificaionType = NotificationType.Warning;
                    break;
                default:
                    notificaionType = NotificationType.Error;
                    break;

            }
            return notificaionType;
        }

        /// <summary>
        /// The class holds no state, so one instance can serve any number of translations.
        /// </summary>
        public CommunicationManagerTranslator()
        {}
        #endregion   

    }
}
