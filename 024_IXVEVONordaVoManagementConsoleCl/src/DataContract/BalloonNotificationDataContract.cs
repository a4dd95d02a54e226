using System.Runtime.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract
{
    /// <summary>
    /// Notification type of balloon
    /// </summary>
    public enum BalloonDataContractNotificationType
    {
        /// <summary>
        /// Enum members carry no explicit values or EnumMember attributes, so the data contract
        /// serializer sends them by name; renaming one breaks peers still using the old name.
        /// </summary>
        Information,
        Warning,
        Error
    }
    /// <summary>
    /// Specifies notification data contract
    /// </summary>
    [DataContract]
    public class BalloonNotificationDataContract
    {
        /// <summary>
        /// Specifies notification type i.e. Warning,Information and Error
        /// </summary>
        [DataMember]
        public BalloonDataContractNotificationType NotificationType { get; set; }

        /// <summary>
        /// Message to show inside balloon
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Identify whether to show body panel or not on balloon
        /// </summary>
        [DataMember]
        public bool GeneralpanelVisibleTrueFalse { get; set; }

        /// <summary>
        /// Identify whether to hide close button on balloon
        /// </summary>
        [DataMember]
        public bool HideCloseButton { get; set; }

    }
}
