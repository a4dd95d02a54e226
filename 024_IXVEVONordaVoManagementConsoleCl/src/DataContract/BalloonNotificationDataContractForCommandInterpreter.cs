using System.Runtime.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract
{
    /// <summary>
    /// Notification type of balloon
    /// </summary>
    public enum CommandInterpreterContractBalloonPayloadNotificationType
    {
        /// <summary>
        /// Kept apart from the plain balloon enum, so the two types do not convert into each other;
        /// adding a member here does not add it there.
        /// </summary>
        Information,
        Warning,
        Error
    }
    /// <summary>
    /// Specifies notification data contract
    /// </summary>
    [DataContract]
    public class BalloonNotificationDataContractForCommandInterpreter
    {
        /// <summary>
        /// Specifies notification type i.e. Warning,Information and Error
        /// </summary>
        [DataMember]
        public CommandInterpreterContractBalloonPayloadNotificationType NotificationType { get; set; }

        /// <summary>
        /// Message to show inside balloon
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Identifier of command which has invoked balloon
        /// </summary>
        [DataMember]
        public string CommandGuid { get; set; }
    }
}
