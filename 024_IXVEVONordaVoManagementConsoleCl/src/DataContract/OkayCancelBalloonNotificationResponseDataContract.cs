using System.Runtime.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract
{
    /// <summary>
    /// Data contract for return value of user dialog (Okay and Cancel)
    /// </summary>
    public class OkayCancelBalloonNotificationResponseDataContract
    {
        /// <summary>
        /// User selection value
        /// True- Okay
        /// False- Cancel
        /// </summary>
        [DataMember]
        public bool IsOkaySelected { get; set; }

        /// <summary>
        /// Entered values
        /// </summary>
        [DataMember]
        public string StringValue { get; set; }
    }
}
