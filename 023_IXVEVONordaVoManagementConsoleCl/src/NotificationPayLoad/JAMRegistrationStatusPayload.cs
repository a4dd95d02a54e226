/*
 * Carries a registration status value, status and version strings, and registration, contact and
 * instance details as settable properties. The first four use explicit backing fields and the rest
 * are auto-properties, but all behave the same: each string starts null and nothing is checked.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class JAMRegistrationStatusPayload
    {
        private string stringValue;
        private JAMRegistrationStatusPayloadEnum jamRegistrationStatusPayloadEnum;
        private string jamStatus;
        private string jamVersion;
        private string city;

        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }
        /// <summary>
        /// Unless set, this holds the enum value 0, whichever member that is.
        /// </summary>
        public JAMRegistrationStatusPayloadEnum JAMRegistrationPayloadEnum
        {
            get { return jamRegistrationStatusPayloadEnum; }
            set { jamRegistrationStatusPayloadEnum = value; }
        }
        public string JamStatus
        {
            get { return jamStatus; }
            set { jamStatus = value; }
        }
        public string JamVersion
        {
            get { return jamVersion; }
            set { jamVersion = value; }
        }
        /// <summary>
        /// From here on every property is a plain auto-property; none is filled by this class, so
        /// any caller that reads them must handle null.
        /// </summary>
        public string DcRegistrationKey { get; set; }
        public string JamRegistrationkey { get; set; }
        public string JamFirstName { get; set; }
        public string JamLastName { get; set; }
        public string JamEmail { get; set; }
        public string JamPhone { get; set; }
        public string JamNotes { get; set; }
        public string InstanceName { get; set; }
        public string Contact { get; set; }
        public string Contact2 { get; set; }
        public string ServerTypeId { get; set; }
    }
}
