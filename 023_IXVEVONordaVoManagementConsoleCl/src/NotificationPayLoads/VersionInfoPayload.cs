/*
 * Pairs a VersionInfo object with a StringValuePayloadEnum value from the sibling
 * NotificationPayLoad namespace.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoads
{
    public class VersionInfoPayload
    {
        /// <summary>
        /// Starts null until VersionInfoObj is set; the enum field starts at 0.
        /// </summary>
        private VersionInfo versionInfo;
        private NotificationPayLoad.StringValuePayloadEnum stringValuePayloadEnum;

        public VersionInfo VersionInfoObj
        {
            get { return versionInfo; }
            set { versionInfo = value; }
        }

        public NotificationPayLoad.StringValuePayloadEnum StringPayloadEnum
        {
            get { return stringValuePayloadEnum; }
            set { stringValuePayloadEnum = value; }
        }
    }
}
